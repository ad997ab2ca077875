/*
 * Runs a feedback form: Show and Hide fade the panel's CanvasGroup in or out, and the Send button
 * starts a coroutine that checks the email and message fields, posts them with device details to
 * the API's "FeedBack" method and shows a result dialog. Send wraps SendFeedBack in
 * singleFeedBack's Execute. SendFeedBack yields on FeedBack, which builds the POST from
 * MakeArgsForFeedBack, and afterwards reads the shared AnswerContainer to choose between the error
 * and success paths. The Email field is also kept in step with the account: profile updates refill
 * it and logout clears it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Account;
using DG.Tweening;
using ServerAPI;
using Tools;
using UI.Dialog;
using UnityEngine;
using UnityEngine.UI;

public class FeedBackPanel : MonoBehaviour
{
    /// <summary>
    /// JsonUtility-serializable shape with a single boolean success flag.
    /// </summary>
    [System.Serializable]
    public class Success
    {
        public bool success;
    }
    /// <summary>
    /// Found in Awake and used by Show and Hide to switch the panel's visibility and input
    /// together.
    /// </summary>
    protected CanvasGroup CG;
    public Dropdown SenderType;
    public InputField Email;
    public InputField Topic;
    public InputField Text;

    public LangString SenderTypeLabel;
    public LangString EmailLabel;
    public LangString TextLabel;
    public Image EmailFieldImage;
    public Image TextFieldImage;

    public Button SendButton;
    public Button CancelButton;

    /// <summary>
    /// Created once in Awake under the name "Feedback"; every Send passes its coroutine through
    /// this object's Execute.
    /// </summary>
    private SingleCoroutine singleFeedBack;
    private AccountManager accountManager;

    /// <summary>
    /// Subscribes on every enable and unsubscribes on every disable, so a disabled or destroyed
    /// panel gets no profile events.
    /// </summary>
    private void OnEnable()
    {
        accountManager = AccountManager.Instance;
        accountManager.OnProfileUpdated += OnProfileUpdated;
        accountManager.OnUserLogOut += OnUserLogOut;
    }

    /// <summary>
    /// Uses the manager cached in OnEnable, so the same instance's events are unsubscribed.
    /// </summary>
    private void OnDisable()
    {
        accountManager.OnProfileUpdated -= OnProfileUpdated;
        accountManager.OnUserLogOut -= OnUserLogOut;
    }

    /// <summary>
    /// Unity calls Awake before the first OnEnable, and only once, so each button gets exactly one
    /// listener even when the panel is toggled on and off.
    /// </summary>
    private void Awake()
    {
        CG = GetComponent<CanvasGroup>();
        SendButton.onClick.AddListener(Send);
        CancelButton.onClick.AddListener(Hide);
        singleFeedBack = new SingleCoroutine("Feedback");
    }

    /// <summary>
    /// Reads the email from the singleton rather than from the cached accountManager field.
    /// </summary>
    private void OnProfileUpdated()
    {
        Email.text = AccountManager.Instance.CurrentUserData.email;
    }

    private void OnUserLogOut()
    {
        Email.text = string.Empty;
    }

    /// <summary>
    /// Adds a trailing '*' to each label only when it doesn't already end in one, so repeated calls
    /// don't pile up asterisks.
    /// </summary>
    public void Show()
    {
        if (SenderTypeLabel.text[SenderTypeLabel.text.Length - 1] != '*')
            SenderTypeLabel.text += "*";

        if (EmailLabel.text[EmailLabel.text.Length - 1] != '*')
            EmailLabel.text += "*";

        if (TextLabel.text[TextLabel.text.Length - 1] != '*')
            TextLabel.text += "*";

        // Input is enabled at once, before the 0.4 s fade-in finishes.
        CG.blocksRaycasts = true;
        CG.interactable = true;
        CG.DOFade(1.0f, 0.4f).SetEase(Ease.OutCubic);
    }

    /// <summary>
    /// Input is switched off straight away while the alpha takes 0.3 s to fade out, so the panel
    /// can't be clicked during the fade.
    /// </summary>
    public void Hide()
    {
        CG.blocksRaycasts = false;
        CG.interactable = false;
        CG.DOFade(0, 0.3f);
    }

    public void Send()
    {
        StartCoroutine(singleFeedBack.Execute(SendFeedBack()));
    }

    public IEnumerator SendFeedBack()
    {
        // Maps dropdown index 0 to sender type 1 and index 1 to 2; any other index keeps the
        // default of 1.
        int sendertype = 1;
        switch (SenderType.value)
        {
            case 0:
                sendertype = 1;
                break;
            case 1:
                sendertype = 2;
                break;
        }

        string email = Email.text;

        // An invalid email turns the field red and ends the coroutine before any request goes out;
        // a valid one resets the colour to white.
        if (!StringTools.CheckCorrectEmail(email))
        {
            EmailFieldImage.color = Color.red;
            yield break;
        }
        EmailFieldImage.color = Color.white;

        string topic = Topic.text;
        string message = Text.text;

        // Only the message must be non-empty; Topic may be blank and is still sent.
        if (string.IsNullOrEmpty(Text.text))
        {
            TextFieldImage.color = Color.red;
            yield break;
        }
        TextFieldImage.color = Color.white;

        // FeedBack fills this container, and the checks below read its flags and status once the
        // request finishes.
        AnswerContainer<FeedBackAnswer> requestContainer = new AnswerContainer<FeedBackAnswer>();
        yield return FeedBack(requestContainer, sendertype, email, topic, message);

        // A transport failure (RequestIsNormal false) and a server status code, known or not, all
        // show the same localized Error dialog and differ only in what they log.
        if (!requestContainer.AnswerIsNormal)
        {
            if (!requestContainer.RequestIsNormal)
            {
                Debug.Log("FeedBack_SendError");
                Singleton<DialogBuilder>.Instance.OkDialog(LanguagesManager.GetString(StringKeys.Error));
            }
            else
            {
                switch (requestContainer.AnswerStatus.code)
                {
                    case 1:
                        Debug.Log("FeedBack_ErrorCode 1");
                        Singleton<DialogBuilder>.Instance.OkDialog(LanguagesManager.GetString(StringKeys.Error));
                        break;
                    default:
                        Debug.Log("FeedBack_ErrorCode UnknownCode " + requestContainer.AnswerStatus.code);
                        Singleton<DialogBuilder>.Instance.OkDialog(LanguagesManager.GetString(StringKeys.Error));
                        break;
                }
            }
        }
        else
        {
            // On success Topic and Text are cleared but Email is kept for the next message.
            Singleton<DialogBuilder>.Instance.OkDialog(LanguagesManager.GetString(StringKeys.Success));

            Topic.text = string.Empty;
            Text.text = string.Empty;
            Hide();
        }
        yield break;
    }

    /// <summary>
    /// Generic over the answer type so that any FeedBackAnswer subtype can receive the parsed
    /// reply.
    /// </summary>
    public IEnumerator FeedBack<AnswerType>(AnswerContainer<AnswerType> answerContainer, int sendertype, string email, string topic, string message) where AnswerType : FeedBackAnswer
    {
        Debug.Log("FeedBackRequest...");

        // The URL comes from the ApiConfig singleton, and "FeedBack" names the server method.
        var request = PostRequest<AnswerType>.CreateRequest(Singleton<ApiConfig>.Instance.GetApiUrl(), "FeedBack", MakeArgsForFeedBack(sendertype, email, topic, message));
        yield return request.SendRequest(answerContainer);
    }

    /// <summary>
    /// Builds five form fields with fixed, distinct keys, so Dictionary.Add never meets a
    /// duplicate.
    /// </summary>
    public Dictionary<string, string> MakeArgsForFeedBack(int sendertype, string email, string topic, string message)
    {
        var args = new Dictionary<string, string>();

        args.Add("apptype", GetDeviceInfoString());
        args.Add("sendertype", sendertype.ToString());
        args.Add("email", email);
        args.Add("topic", topic);
        args.Add("text", message);

        return args;
    }

    /// <summary>
    /// Produces one line of the form "OS: ..., Device: ..., RAM: ...GB, GRAM: ...GB" from Unity's
    /// SystemInfo, sent as the "apptype" field.
    /// </summary>
    private string GetDeviceInfoString()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("OS: {0}, ", SystemInfo.operatingSystem);
        sb.AppendFormat("Device: {0}, ", SystemInfo.deviceModel);
        sb.AppendFormat("RAM: {0}GB, ", SystemInfo.systemMemorySize);
        sb.AppendFormat("GRAM: {0}GB", SystemInfo.graphicsMemorySize);
        return sb.ToString();
    }

    [System.Serializable]
    public class FeedBackAnswer : IApiAnswer
    {
    }
}
