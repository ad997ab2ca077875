/*
 * Sends app events to the Android host by calling static Java methods on the class from
 * getClass(), passing the current Unity activity as context. Start acts only in the main scene: it
 * subscribes to AccountManager log-on and log-off events and reports startup. The three lifecycle
 * sends catch EntryPointNotFoundException and log it instead of throwing. The map, share and exit
 * calls are not wrapped this way. Map calls send the MapCallType as an int and the id as a string.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Tools;
using Account;

namespace Client
{
	public class TransmitterToClient : Singleton<TransmitterToClient>
	{
		/// <summary>
		/// ShowMapCall sends the int value rather than the name, so renumbering a member changes
		/// what is sent.
		/// </summary>
		public enum MapCallType
		{
			ShowWheel	= 0,
			ShowTuning	= 1,
			ShowBrakes = 2
		}

        void Start()
        {
            // In other scenes, no account events are subscribed and appStarted is never sent.
            if (!SceneManager.GetActiveScene().name.Equals(ReceiverFromClient.MainSceneName))
            {
                return;
            }

            AccountManager.Instance.OnUserLogOn += OnUserLogOn;
            AccountManager.Instance.OnUserLogOut += OnUserLogOut;
            OnAppStarted();
        }

        void OnAppStarted()
        {
            Debug.Log("Send to client OnAppStarted");
            try
            {
                appStarted();
            }
            catch (System.EntryPointNotFoundException)
            {
                Debug.LogError("method not connected");
            }
        }

        void OnUserLogOn()
        {
            // The token sent is the one last written to the AccessToken pref, not a value passed
            // in by the event.
            string token = PlayerPrefs.GetString("AccessToken");
            Debug.Log("Send to client OnUserLogOn");
            try
            {
                userLogOn(token);
            }
            catch (System.EntryPointNotFoundException)
            {
                Debug.LogError("method not connected");
            }
        }

        void OnUserLogOut()
        {
            Debug.Log("Send to client userLogOut");
            try
            {
                userLogOut();
            } catch (System.EntryPointNotFoundException)
            {
                Debug.LogError("method not connected");
            }
        }

        public void OpenTuningsOnMap(int maderId)
        {
            ShowMapCall(MapCallType.ShowTuning, maderId);
        }

        public void OpenWheelsOnMap(int maderId)
        {
            ShowMapCall(MapCallType.ShowWheel, maderId);
        }

        public void ExitUnity()
		{
            closeUnityCall();
        }

        /// <summary>
        /// A new AndroidJavaClass is created on every call, and UnityPlayer.currentActivity is read
        /// again each time.
        /// </summary>
        private AndroidJavaObject getContext()
        {
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            return playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        }

        private AndroidJavaClass getClass()
        {
            return new AndroidJavaClass("com.brilara.new3dcar.UnityPlayerActivity");
        }

        public void shareIt(string content)
        {
            getClass().CallStatic("shareIt", getContext(), content);
        }

        protected void closeUnityCall()
        {
            getClass().CallStatic("closeApp", getContext());
        }

        protected void appStarted()
        {
            getClass().CallStatic("appStarted", getContext());
        }

        protected void userLogOn(string token)
        {
            getClass().CallStatic("userLogOn", getContext(), token);
        }

        protected void userLogOut()
        {
            getClass().CallStatic("userLogOut", getContext());
        }

        protected void ShowMapCall(MapCallType type, int id)
        {
            Debug.LogFormat("ShowMapCall: type {0}; id {1}.", (int)type, id);
            getClass().CallStatic("openMap", getContext(), (int)type, id.ToString());
        }
    }
}
