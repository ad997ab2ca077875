using System;
using System.Security.Cryptography;
using System.Text;

namespace Tools
{
    public class StringTools
    {
        /// <summary>
        /// Проверка email на корректность, кроме того на наличие доменов.
        /// </summary>
        /// <param name="email">Email для проверки.</param>
        /// <returns>Корректный или нет.</returns>
        public static bool CheckCorrectEmail(string email)
        {
            // Minimum length counted after removing spaces; shorter strings fail.
            var emailLenght = 5; // например: a@a.com

            if (string.IsNullOrEmpty(email) ||
               (email.Replace(" ", string.Empty).Length < emailLenght) ||
               (!email.Contains("@")) ||
               (!email.Contains(".")) ||
               (email.Contains(" ")))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Получить md5 хэш строки.
        /// </summary>
        /// <param name="usedString">Используемая строка</param>
        /// <returns></returns>
        public static string GetMd5Hash(string usedString)
        {
            // Input is encoded as UTF-8; a null string throws. The 16-byte hash becomes 32
            // lowercase hex characters via "x2".
            var md5 = MD5.Create();
            var inputBytes = Encoding.UTF8.GetBytes(usedString);
            var hashGenerate = md5.ComputeHash(inputBytes);

            var result = new StringBuilder();
            for (var i = 0; i < hashGenerate.Length; i++)
            {
                result.Append(hashGenerate[i].ToString("x2"));
            }

            return result.ToString();
        }

        /// <summary>
        /// Парсинг строки.
        /// </summary>
        /// <param name="stringValue">Строковое значение.</param>
        /// <param name="defaultValue">Значение по умолчанию.</param>
        /// <returns></returns>
        public static float ParseFloat(string stringValue, float defaultValue)
        {
            float result;

            // TryParse uses the current culture, so "1.5" can fall back to defaultValue on locales
            // with a comma decimal separator. Null also returns the default.
            return float.TryParse(stringValue, out result) ? result : defaultValue;
        }
    }
}
