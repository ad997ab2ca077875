/*
 * Manages a user session against a remote user API, and keeps the access token in PlayerPrefs
 * under "AccessToken" as the only login state. Register, Auth, password recovery and profile
 * fetches are coroutines that build POST arguments, send them with PostRequest and fill an
 * AnswerContainer. A successful Auth stores the token through SetToken, which raises OnUserLogOn.
 * Because UpdateProfile is subscribed to that event, each log-on fetches the profile, sets
 * CurrentUserData and raises OnProfileUpdated. LogOut clears the token and raises OnUserLogOut.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Tools;
using ServerAPI;
using static Account.AccountRequestAnswers;
using Pelvavik.API;

namespace Account
{
    public class AccountManager : Singleton<AccountManager>
    {
        public delegate void UserLogOn();
        public event UserLogOn OnUserLogOn;

        public delegate void UserLogOut();
        public event UserLogOut OnUserLogOut;

        public delegate void ProfileUpdated();
        public event ProfileUpdated OnProfileUpdated;

        public bool IsUserLogged
        {
            get
            {
                // A user counts as logged in when the stored token is non-empty. The empty string
                // that LogOut writes reads the same as a missing key.
                return !string.IsNullOrEmpty(PlayerPrefs.GetString("AccessToken", string.Empty));
            }
        }

        public MUser CurrentUserData { get; private set; }

        Coroutine currentRequestCoroutine;
        int answerCode = -1;

        /// <summary>
        /// Sends the "Reg" action and stores no token, so the caller reads the outcome from
        /// answerContainer after the coroutine ends.
        /// </summary>
        public IEnumerator Register<AnswerType>(AnswerContainer<AnswerType> answerContainer, string email, string password)
            where AnswerType : RegisterAnswer
        {
            Debug.Log("RegisterRequest...");

            PostRequest<AnswerType> request = PostRequest<AnswerType>.CreateRequest(Singleton<ApiConfig>.Instance.GetApiUrlUser(),
                "Reg", MakeArgsForRegister(email, password));

            yield return request.SendRequest(answerContainer);
        }

        /// <summary>
        /// The email is lowercased, and the password is sent as an MD5 hash with the "ishash" flag
        /// set to "1". lang_id comes from the device's system language.
        /// </summary>
        public static Dictionary<string, string> MakeArgsForRegister(string email, string password)
        {
            string md5Hash = StringTools.GetMd5Hash(password);

            Dictionary<string, string> args = new Dictionary<string, string>();
            args.Add("email", email.ToLower());
            args.Add("password", md5Hash);
            args.Add("ishash", "1");
            args.Add("lang_id", ApiLanguages.GetApiLangId(Application.systemLanguage).ToString());

            return args;
        }

        void OnEnable()
        {
            // Unity calls OnEnable before Start, so this subscription is in place when Start
            // raises the event. From then on, every OnUserLogOn raised by Start or SetToken starts
            // a profile request.
            OnUserLogOn += UpdateProfile;
        }

        void Start()
        {
            // A token saved in an earlier session counts as a log-on at startup, so listeners and
            // UpdateProfile run without a new Auth.
            if (IsUserLogged)
            {
                if (OnUserLogOn != null)
                    OnUserLogOn();
            }
        }

        public void UpdateProfile()
        {
            Debug.Log("**11UpdateProfile");

            // The container is local, so the result reaches callers only through CurrentUserData
            // and OnProfileUpdated.
            AnswerContainer<GetProfileAnswer> answerContainer = new AnswerContainer<GetProfileAnswer>();
            StartCoroutine(GetProfile(answerContainer));
        }

        public IEnumerator Auth<AnswerType>(AnswerContainer<AnswerType> answerContainer, string email, string password)
            where AnswerType : AuthAnswer
        {
            Debug.Log("AuthRequest...");

            PostRequest<AnswerType> request = PostRequest<AnswerType>.CreateRequest(Singleton<ApiConfig>.Instance.GetApiUrlUser(),
                "Auth", MakeArgsForAuth(email, password));

            yield return request.SendRequest(answerContainer);

            // If the answer is not normal, the coroutine stops here: no token is stored and no
            // log-on event fires.
            if (!answerContainer.AnswerIsNormal)
                yield break;

            // Only the first entry of AnswerData supplies the token.
            AnswerType data = answerContainer.AnswerData[0];

            string accessToken = data.access_token;
            Debug.Log("accessToken received");

            SetToken(accessToken);
        }

        public void SetToken(string accessToken)
        {
            Debug.Log("**SetToken");
            // The token is saved before the event is raised, so handlers such as UpdateProfile
            // read the new token through MakeArgsForGetProfile.
            PlayerPrefs.SetString("AccessToken", accessToken);
            Debug.Log("**OnUserLogOn == null " + (OnUserLogOn == null));
            if (OnUserLogOn != null)
                OnUserLogOn();
        }

        public static Dictionary<string, string> MakeArgsForAuth(string email, string password)
        {
            string md5Hash = StringTools.GetMd5Hash(password);

            Dictionary<string, string> args = new Dictionary<string, string>();
            args.Add("login", email.ToLower());
            args.Add("password", md5Hash);
            args.Add("ishash", "1");

            return args;
        }

        public IEnumerator GetProfile<AnswerType>(AnswerContainer<AnswerType> answerContainer)
            where AnswerType : GetProfileAnswer
        {
            Debug.Log("GetProfileRequest...");

            PostRequest<AnswerType> request = PostRequest<AnswerType>.CreateRequest(Singleton<ApiConfig>.Instance.GetApiUrlUser(),
                "Getprofile", MakeArgsForGetProfile());

            yield return request.SendRequest(answerContainer);

            if (!answerContainer.AnswerIsNormal)
            {
                Debug.LogError("Error");
                yield break;
            }

            AnswerType data = answerContainer.AnswerData[0];
            // A normal answer can still hold a null first entry. In that case CurrentUserData
            // keeps its old value and OnProfileUpdated is not raised.
            if (data == null)
            {
                Debug.LogError("Error");
                yield break;
            }

            CurrentUserData = data.muser;

            if (OnProfileUpdated != null)
                OnProfileUpdated();
        }

        public static Dictionary<string, string> MakeArgsForGetProfile()
        {
            // When no token is stored, this returns null instead of a dictionary, and GetProfile
            // passes that null on to CreateRequest.
            string token = PlayerPrefs.GetString("AccessToken", string.Empty);
            if (string.IsNullOrEmpty(token))
            {
                Debug.Log("Get token error");
                return null;
            }

            Dictionary<string, string> args = new Dictionary<string, string>();
            args.Add("token", token);

            return args;
        }

        public bool IsNoAdsBuyed()
        {
            return RootContainer.RC.showAds;
        }

        public IEnumerator RecoveryPasswordSendEmail<AnswerType>(AnswerContainer<AnswerType> answerContainer, string email)
            where AnswerType : RecoveryPasswordSendEmailAnswer
        {
            Debug.Log("SendEmailRequest...");

            Dictionary<string, string> args = new Dictionary<string, string>();
            // The email is sent as given, without the lowercasing that Register and Auth apply.
            args.Add("email", email);

            PostRequest<AnswerType> request = PostRequest<AnswerType>.CreateRequest(Singleton<ApiConfig>.Instance.GetApiUrlUser(),
                "Sendcode", args);

            yield return request.SendRequest(answerContainer);
        }

        public IEnumerator RecoveryPasswordSendPinCode<AnswerType>(AnswerContainer<AnswerType> answerContainer, string pinCode)
            where AnswerType : RecoveryPasswordSendPinCodeAnswer
        {
            Debug.Log("SendPinCodeRequest...");

            Dictionary<string, string> args = new Dictionary<string, string>();
            // The "Lostpass" action receives only the code, with no email or token.
            args.Add("code", pinCode);

            PostRequest<AnswerType> request = PostRequest<AnswerType>.CreateRequest(Singleton<ApiConfig>.Instance.GetApiUrlUser(),
                "Lostpass", args);

            yield return request.SendRequest(answerContainer);
        }

        public void LogOut()
        {
            Debug.Log("**LogOut");
            // Writes an empty string instead of deleting the key. IsUserLogged and
            // MakeArgsForGetProfile both treat an empty token as no token.
            PlayerPrefs.SetString("AccessToken", string.Empty);
            if (OnUserLogOut != null)
                OnUserLogOut();
        }

    }
}
