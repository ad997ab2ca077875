/*
 * Tracks the no-ads state through a small file under persistentDataPath and places slot orders
 * through the account API. Start creates the file with 1 when it is missing and subscribes to
 * AccountManager logon. Update then re-reads the file about once a second through GetNoAds, which
 * sets RootContainer.RC.showAds and raises OnNoAdsBoughtStateUpdated. The order coroutines build
 * form arguments, send a POST through ServerAPI and log the answer status when it is not normal.
 */
using Account;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Tools;
using UnityEngine;

public class Purchaser : Singleton<Purchaser>
{
    [Serializable]
    public class AddOrderAnswer : Account.AccountRequestAnswers.IAccountApiAnswer, ServerAPI.IApiAnswer
    {
    }

    [Serializable]
    public class GetOrderAnswer : Account.AccountRequestAnswers.IAccountApiAnswer, ServerAPI.IApiAnswer
    {
        /// <summary>
        /// The count returned by the GetOrderCount call.
        /// </summary>
        public int product_count;
    }

    public delegate void BoughtStateUpdated(bool isNoAdsBought);

    public delegate void SlotBuyed();

    public bool NoAdsRequestPass;

    public float RequestTimeInterval = 1f;

    private float time;

    public static string kSlot = "com.velvevo.android.cell";

    public static string kIosSlot = "com.velvevo.cell";

    public static string kSkipAds = "com.velvevo.android.noads";

    public static string kIosSkipAds = "com.velvevo.no_ads";

    public SlotBuyed OnSlotBuyed;

    private int CurrentPlatform = 2;

    private LayerMask mask = -37;

    private void Awake()
    {
    }

    public void _SaveNoAds(int state)
    {
        // _SaveNoAds, _GetNoAds and _HasNoAds must share this exact path. WriteLine adds a line
        // break, which int.TryParse accepts as trailing white space.
        StreamWriter streamWriter = File.CreateText(Application.persistentDataPath + "noads");
        streamWriter.WriteLine(state);
        streamWriter.Close();
    }

    public int _GetNoAds()
    {
        string text = File.ReadAllText(Application.persistentDataPath + "noads");
        // Text that fails to parse yields 0, which GetNoAds handles the same way as a stored 0.
        int.TryParse(text, out var result);
        return result;
    }

    public bool _HasNoAds()
    {
        return File.Exists(Application.persistentDataPath + "noads");
    }

    private void Start()
    {
        // A missing file is created with 1, so a fresh install starts with ads shown.
        if (!_HasNoAds())
        {
            _SaveNoAds(1);
        }

        time = Time.time;
        Singleton<AccountManager>.Instance.OnUserLogOn += OnUserLogOn;
    }

    public void Update()
    {
        // Polls the file once per second of game time rather than every frame.
        if (Time.time >= time + 1f)
        {
            StartCoroutine(GetNoAds());
            time = Time.time;
        }

        // F5 and F6 raise the event directly with true or false, without touching the file or
        // showAds; the next one-second poll raises it again from the file.
        if (Input.GetKeyDown(KeyCode.F5))
        {
            this.OnNoAdsBoughtStateUpdated(true);
        }

        if (Input.GetKeyDown(KeyCode.F6))
        {
            this.OnNoAdsBoughtStateUpdated(false);
        }
    }

    public void BuySlot()
    {
        // OnSlotBuyed is raised in this same call, before the AddOrder answer arrives, because
        // StartCoroutine returns at the coroutine's first yield.
        StartCoroutine(AddOrder(PlayerPrefs.GetString(PlayerPrefsKeys.AccessToken), 1, 1, CurrentPlatform, "China"));
        if (OnSlotBuyed != null)
        {
            OnSlotBuyed();
        }
    }

    public void BuySkipAds()
    {
    }

    public void BuySkipAdsDialog()
    {
    }

    public void BuySlotDialog()
    {
        StartCoroutine(AddOrder(PlayerPrefs.GetString(PlayerPrefsKeys.AccessToken), 1, 1, CurrentPlatform, "China"));
        if (OnSlotBuyed != null)
        {
            OnSlotBuyed();
        }
    }

    public void RestorePurchasesButton()
    {
        PlayerPrefs.DeleteKey("Restore");
        PlayerPrefs.Save();
    }

    public void Restore()
    {
    }

    public IEnumerator AddOrder(string token, int productId, int pcount, int osid, string oskey)
    {
        ServerAPI.AnswerContainer<AddOrderAnswer> requestContainer = new ServerAPI.AnswerContainer<AddOrderAnswer>();
        // Waits for the whole request coroutine; the loop below runs at most once and only logs an
        // answer that is not normal.
        yield return AddOrderRequest(requestContainer, token, productId, pcount, osid, oskey);
        for (;
            !requestContainer.AnswerIsNormal;
            )
        {
            Debug.LogFormat("TEST!!! Answer message: {0} (status {1}, code {2})", requestContainer.AnswerStatus.message,
                requestContainer.AnswerStatus.status, requestContainer.AnswerStatus.code);
            break;
        }
    }

    public static IEnumerator AddOrderRequest<TypeAnswer>(ServerAPI.AnswerContainer<TypeAnswer> answerContainer,
        string token, int productId, int pcount, int os_id, string os_key) where TypeAnswer : AddOrderAnswer
    {
        // Form fields posted to the AddOrder method at the user API URL; numbers are sent as
        // decimal strings.
        Dictionary<string, string> args = new Dictionary<string, string>
        {
            { "token", token },
            { "productId", productId.ToString() },
            { "pcount", pcount.ToString() },
            { "os_id", os_id.ToString() },
            { "os_key", "YOUR_OS_KEY" }
        };
        ServerAPI.PostRequest<TypeAnswer> request = ServerAPI.PostRequest<TypeAnswer>.CreateRequest(
            Singleton<ApiConfig>.Instance.GetApiUrlUser(), "AddOrder", args);
        // The answer lands in answerContainer, which the caller reads after this coroutine
        // finishes.
        yield return request.SendRequest(answerContainer);
    }

    public IEnumerator GetOrder(string token, int productId)
    {
        ServerAPI.AnswerContainer<GetOrderAnswer> requestContainer = new ServerAPI.AnswerContainer<GetOrderAnswer>();
        yield return GetOrderRequest(requestContainer, token, productId);
        for (;
            !requestContainer.AnswerIsNormal;
            )
        {
            Debug.LogFormat("TEST!!! Answer message: {0} (status {1}, code {2})", requestContainer.AnswerStatus.message,
                requestContainer.AnswerStatus.status, requestContainer.AnswerStatus.code);
            break;
        }
    }

    private void OnUserLogOn()
    {
    }

    public event BoughtStateUpdated OnNoAdsBoughtStateUpdated;

    /// <summary>
    /// Reads the file synchronously, then yields one frame. A stored 0 turns ads off and sends
    /// true; 1 turns ads on and sends false; any other number changes nothing; a missing file only
    /// sends false.
    /// </summary>
    public IEnumerator GetNoAds()
    {
        if (_HasNoAds())
        {
            int no_ads = _GetNoAds();
            if (no_ads == 0)
            {
                RootContainer.RC.showAds = false;
                if (this.OnNoAdsBoughtStateUpdated != null)
                {
                    this.OnNoAdsBoughtStateUpdated(true);
                }
            }
            else if (no_ads == 1)
            {
                RootContainer.RC.showAds = true;
                if (this.OnNoAdsBoughtStateUpdated != null)
                {
                    this.OnNoAdsBoughtStateUpdated(false);
                }
            }
        }
        else if (this.OnNoAdsBoughtStateUpdated != null)
        {
            this.OnNoAdsBoughtStateUpdated(false);
        }

        yield return null;
    }

    /// <summary>
    /// Same pattern as AddOrderRequest, against the GetOrderCount method and with token and
    /// productId only.
    /// </summary>
    public static IEnumerator GetOrderRequest<TypeAnswer>(ServerAPI.AnswerContainer<TypeAnswer> answerContainer,
        string token, int productId) where TypeAnswer : GetOrderAnswer
    {
        Dictionary<string, string> args = new Dictionary<string, string>
        {
            { "token", token },
            { "productId", productId.ToString() }
        };
        ServerAPI.PostRequest<TypeAnswer> request = ServerAPI.PostRequest<TypeAnswer>.CreateRequest(
            Singleton<ApiConfig>.Instance.GetApiUrlUser(), "GetOrderCount", args);
        yield return request.SendRequest(answerContainer);
    }

    /// <summary>
    /// The same GetOrderCount request as GetOrderRequest, using the stored access token and product
    /// 1.
    /// </summary>
    public IEnumerator GetSlots<TypeAnswer>(ServerAPI.AnswerContainer<TypeAnswer> answerContainer)
        where TypeAnswer : GetOrderAnswer
    {
        Dictionary<string, string> args = new Dictionary<string, string>
        {
            { "token", PlayerPrefs.GetString(PlayerPrefsKeys.AccessToken) },
            { "productId", "1" }
        };
        ServerAPI.PostRequest<TypeAnswer> request = ServerAPI.PostRequest<TypeAnswer>.CreateRequest(
            Singleton<ApiConfig>.Instance.GetApiUrlUser(), "GetOrderCount", args);
        yield return request.SendRequest(answerContainer);
    }
}
