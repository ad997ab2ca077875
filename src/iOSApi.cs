/*
 * Bridges the app and the host activity through Android Java static calls. Instance is set on
 * Awake. Start subscribes to the account manager's log-on and log-out events, whose handlers only
 * write log lines. The native helpers look up the player's current activity and call named static
 * methods on the activity class, passing it as context.
 */
using UnityEngine;
using Account;

public class iOSApi : MonoBehaviour
{
    /// <summary>
    /// Set by whichever instance wakes last.
    /// </summary>
    public static iOSApi Instance = null; 

    public enum MapCallType : int
    {
        ShowWheel = 0,
        ShowTuning,
        /// <summary>
        /// Values are sent as their int, so ShowWheel is 0, ShowTuning 1 and ShowBrakes 2.
        /// </summary>
        ShowBrakes
    };

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // The account manager singleton must be available by this object's Start.
        Tools.Singleton<AccountManager>.Instance.OnUserLogOn += OnUserLogOn;
        Tools.Singleton<AccountManager>.Instance.OnUserLogOut += OnUserLogOut;

        OnAppStarted();
    }

    public void ApplicationExit()
    {
        Application.Quit();
    }

    void OnAppStarted()
    {
        Debug.Log("Send to client OnAppStarted");
    }

    void OnUserLogOn()
    {
        Debug.Log("Send to client OnUserLogOn");
    }

    void OnUserLogOut()
    {
        Debug.Log("Send to client userLogOut");
    }

    public void OpenTuningsOnMap(int maderId)
    {
        // For example, id 42 sends openMap with type 1 and the string "42".
        ShowMapCall(MapCallType.ShowTuning, maderId);
    }

    public void ExitUnity()
    {
        closeUnityCall();
    }

    #region Native     

    /// <summary>
    /// A new Java class handle is created on every call, both here and in getClass.
    /// </summary>
    AndroidJavaObject getContext()
    {
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        return playerClass.GetStatic<AndroidJavaObject>("currentActivity");
    }

    AndroidJavaClass getClass()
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
        // The id goes to Java as a string and the type as an int.
        getClass().CallStatic("openMap", getContext(), (int)type, id.ToString());
    }

    #endregion
}
