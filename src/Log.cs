/*
 * Mirrors Unity log messages into a UI Text while this component is enabled. Each message is
 * appended with its type and grows the text box so the scrollbar can reach it. Start stores the
 * original size for ClearLog and hides the log button in Release API mode.
 */
using Tools;
using UnityEngine;
using UnityEngine.UI;

public class Log : MonoBehaviour
{
    public Text LogText;
    public Scrollbar scrollbar;
    public Button ButtonLog;
    private Vector2 defaultSize;
    private RectTransform textBoxTransform;
    private ContentSizeFitter contentSizeFitter;

    private void Start()
    {
        textBoxTransform = LogText.GetComponent<RectTransform>();
        defaultSize = textBoxTransform.sizeDelta;
        if (Singleton<ApiConfig>.Instance.CurrentApiMode == ApiConfig.ApiMode.Release)
        {
            ButtonLog.gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        Application.RegisterLogCallback(HandleLog);
    }

    void OnDisable()
    {
        // Unregistering on disable stops HandleLog from writing into the Text while the component
        // is inactive.
        Application.RegisterLogCallback(null);
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        LogText.text += "\n - [" + type.ToString() + "] " + logString;
        // Height grows by a fixed 10 units per message, whatever its line count, and
        // scrollbar.value is then set to 0.
        LogText.GetComponent<RectTransform>().sizeDelta += Vector2.up * 10f;
        scrollbar.value = 0;
    }	

	public void EnableLog () 
	{
		// EnableLog toggles the first child of this transform.
		if (transform.GetChild(0).gameObject.activeSelf) 
		{
			transform.GetChild(0).gameObject.SetActive(false);
		} else
		{
			transform.GetChild(0).gameObject.SetActive(true);
		}
	}

	public void ClearLog () 
	{
		LogText.text = string.Empty;
        LogText.GetComponent<RectTransform>().sizeDelta = defaultSize;
    }
}
