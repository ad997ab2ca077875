/*
 * Maps Unity's SystemLanguage to the integer language id sent to the API, using a table the static
 * constructor fills once before first use.
 */
using System.Collections.Generic;

using Tools;
using UnityEngine;

namespace Pelvavik.API
{
	public class ApiLanguages
	{
		private static readonly Dictionary<SystemLanguage, int> SystemToLangId;

		/// <summary>
		/// Languages missing from the table fall back to the English id. German, for one, returns
		/// 1, while all three Chinese variants return 19.
		/// </summary>
		public static int GetApiLangId(SystemLanguage systemLanguage) {
			if (SystemToLangId.ContainsKey (systemLanguage)) {
				return SystemToLangId [systemLanguage];
			}
			return SystemToLangId [SystemLanguage.English];
		}

		static ApiLanguages()
		{

			SystemToLangId = new Dictionary<SystemLanguage, int>
			{
				{SystemLanguage.English, 1},
				{SystemLanguage.Russian, 2},
				{SystemLanguage.Dutch, 4},
				{SystemLanguage.Italian, 11},
				{SystemLanguage.Spanish, 7},
				{SystemLanguage.Arabic, 10},
				{SystemLanguage.Japanese, 12},
				{SystemLanguage.Korean, 13},
				{SystemLanguage.Portuguese, 16},
				{SystemLanguage.Turkish, 17},
				{SystemLanguage.Greek, 18},
				{SystemLanguage.Chinese, 19},
				{SystemLanguage.ChineseSimplified, 19},
				{SystemLanguage.ChineseTraditional, 19},
				{SystemLanguage.French, 5},
				{SystemLanguage.Indonesian, 21}
			}; 
		}
	}


}
