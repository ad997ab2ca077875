/*
 * Serializable reply types for account requests: token-bearing register and login answers, the
 * user profile, and two password-recovery steps. Each type implements both IAccountApiAnswer and
 * ServerAPI.IApiAnswer. MUser also appears as a field inside the login, profile and PIN-code
 * answers, so all three share one profile shape.
 */
using UnityEngine;
using System;

namespace Account
{
    public partial class AccountRequestAnswers
    {
        /// <summary>
        /// Interface with no members that groups these replies under the account API while still
        /// counting as a ServerAPI.IApiAnswer.
        /// </summary>
        public interface IAccountApiAnswer : ServerAPI.IApiAnswer { }

        [System.Serializable]
        public class RegisterAnswer : IAccountApiAnswer, ServerAPI.IApiAnswer
        {
            public string access_token;
        }
        
        [System.Serializable]
        public class AuthAnswer : IAccountApiAnswer, ServerAPI.IApiAnswer
        {
            public string access_token;
            /// <summary>
            /// Login replies carry both the token and the profile in one object.
            /// </summary>
            public MUser muser;
        }
        
        [System.Serializable]
        public class GetProfileAnswer : IAccountApiAnswer, ServerAPI.IApiAnswer
        {
            public MUser muser;
        }
        
        [System.Serializable]
        public class MUser : IAccountApiAnswer, ServerAPI.IApiAnswer
        {
            public int id;
            public string first_name;
            public string last_name;
            public string nickname;
            public string email;
            public int sex;
            public string phone;
            public string bdate;
            public int hide_age;
            public int hide_bdate;
            public string about;
            public string rdate;
            public string udate;
            public int lang_id;
            public int country_id;
            public string country_name;
            public int city_id;
            public string city_name;
            public string avatar_url;
            public string wallpaper_url;
        }
        
        /// <summary>
        /// This reply has no fields, so a caller gets only its type from it.
        /// </summary>
        [System.Serializable]
        public class RecoveryPasswordSendEmailAnswer : IAccountApiAnswer, ServerAPI.IApiAnswer
        {
        }
        
        [System.Serializable]
        public class RecoveryPasswordSendPinCodeAnswer : IAccountApiAnswer, ServerAPI.IApiAnswer
        {
            public string access_token;
            public MUser muser;
        }

    }
}
