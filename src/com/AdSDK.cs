using UnityEngine;

namespace com
{
    namespace brirevio
    {
        namespace ad
        {
            public class AdSDK : MonoBehaviour
            {

                public const string version = "1.5";
                private static AdSDK instance;

                public AdSDK()
                {

                }

                public static AdSDK getInstance()
                {
                    if (!instance)
                    {

                        GameObject obj = new GameObject("AdSDK");
                        DontDestroyOnLoad(obj);
                        instance = obj.AddComponent<AdSDK>();

                    }
                    return instance;
                }

                void OnApplicationPause(bool pauseStatus)
                {
                    if (pauseStatus)
                    {
                        instance.onPause();
                    }
                    else
                    {
                        instance.onResume();
                    }
                }
                void onPause()
                {
#if UNITY_ANDROID
                    var unityplayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    var currentActivityObject = unityplayer.GetStatic<AndroidJavaObject>("currentActivity");
                    var adSDK = new AndroidJavaClass("com.brirevio.ad.ADManager").CallStatic<AndroidJavaObject>("getInstance");
                    adSDK.Call("onPause",currentActivityObject); 
#endif
                    
                }
                void onResume()
                {
#if UNITY_ANDROID
                    var unityplayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    var currentActivityObject = unityplayer.GetStatic<AndroidJavaObject>("currentActivity");
                    var adSDK = new AndroidJavaClass("com.brirevio.ad.ADManager").CallStatic<AndroidJavaObject>("getInstance");
                    adSDK.Call("onResume", currentActivityObject);
#endif
                }
                void OnApplicationQuit()
                {
                    Debug.Log("onApplicationQuit");
                }
                void OnDestroy()
                {
                    Debug.Log("ondestroy");
#if UNITY_ANDROID
                    var unityplayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    var currentActivityObject = unityplayer.GetStatic<AndroidJavaObject>("currentActivity");
                    var adSDK = new AndroidJavaClass("com.brirevio.ad.ADManager").CallStatic<AndroidJavaObject>("getInstance");
                    adSDK.Call("ondestroy", currentActivityObject);
#endif
                }
                public void instl()
                {
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        using (var unityplayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                        using (var currentActivityObject = unityplayer.GetStatic<AndroidJavaObject>("currentActivity"))
                        using (var adSDK = new AndroidJavaClass("com.brirevio.ad.ADManager").CallStatic<AndroidJavaObject>("getInstance"))
                        {

                            adSDK.Call("instl", currentActivityObject);
                        }
                    }
                }
                public void video(string callbackObjectName)
                {
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        using (var unityplayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                        using (var currentActivityObject = unityplayer.GetStatic<AndroidJavaObject>("currentActivity"))
                        using (var adSDK = new AndroidJavaClass("com.brirevio.ad.ADManager").CallStatic<AndroidJavaObject>("getInstance"))
                        {
                            adSDK.Call("videoforUnity", currentActivityObject, callbackObjectName);
                            Debug.Log("video  start");
                        }
                    }
                }
            }
        }
    }
}
