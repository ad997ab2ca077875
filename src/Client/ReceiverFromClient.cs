/*
 * Receives calls by method name on a GameObject that Awake forces to be named ClientMediator. Each
 * load request and OpenAr checks the active scene. In the main scene "diskKonfig", the request
 * sets the matching flag on the CarPartsLoader singleton, deletes its pending NeedTo… key and
 * loads at once. In "LoadScene", it only stores the id, or 1 for AR, under that key. Any other
 * scene gets an error log. The token methods write AccessToken in every scene but forward to
 * AccountManager only in the main scene. Update maps keys to the same entry points with fixed ids.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Tools;
using Account;

namespace Client
{
    public class ReceiverFromClient : MonoBehaviour
    {
        /// <summary>
        /// These names are compared with SceneManager.GetActiveScene().name; TransmitterToClient
        /// also reads MainSceneName.
        /// </summary>
        public static string LoadSceneName = "LoadScene";
        public static string MainSceneName = "diskKonfig";
        string goName = "ClientMediator";

        /// <summary>
        /// If the GameObject has any other name, an error is logged and the object is renamed so
        /// the expected name holds afterwards.
        /// </summary>
        void Awake()
        {
            if (!gameObject.name.Equals(goName))
            {
                Debug.LogError("GO must have name " + goName);
                gameObject.name = goName;
            }
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.B))
            {
                Debug.Log("B");
                // SendMessage dispatches by method name to every component on this GameObject, so
                // SetToken or ClearToken runs on each component here that defines it.
                gameObject.SendMessage("SetToken", "YOUR_ACCESS_TOKEN");
            }

            if (Input.GetKeyDown(KeyCode.N))
            {
                Debug.Log("N");
                gameObject.SendMessage("ClearToken");
            }

            if (Input.GetKeyDown(KeyCode.F9))
            {
                Debug.Log("F9");
                Debug.Log("CurrentScene: " + SceneManager.GetActiveScene().name);

                // F9, F10 and F11 call the loaders directly with fixed ids, so they follow the
                // same scene checks as external calls.
                LoadWheel("40");
            }

            if (Input.GetKeyDown(KeyCode.F10))
            {
                Debug.Log("F10");
                Debug.Log("CurrentScene: " + SceneManager.GetActiveScene().name);

                LoadTuning("33");
            }

            if (Input.GetKeyDown(KeyCode.F11)) {
                
                LoadCar("25555");
            }


            if (Input.GetKeyDown(KeyCode.F12))
            {
                Debug.Log("F12");
                Debug.Log("CurrentScene: " + SceneManager.GetActiveScene().name);

                // F12 only sets the pending AR flag and does not call OpenAr.
                PlayerPrefs.SetInt("NeedToOpenAr", 1);
            }
        }

        /// <summary>
        /// Despite the "LoadTuning" text in its logs, this handles cars through the CarPartsLoader
        /// flag carLoaded and the key NeedToLoadCarId.
        /// </summary>
        public void LoadCar(string id)
        {
            Debug.Log("ReceiverFromClient LoadTuning " + id);
            if (SceneManager.GetActiveScene().name.Equals(MainSceneName))
            {
                Debug.Log("Run Load");
                Singleton<CarPartsLoader>.Instance.carLoaded = true;
                // Deleting the key removes any id stored earlier while in LoadScene, so only the
                // id loaded now remains in effect.
                PlayerPrefs.DeleteKey("NeedToLoadCarId");

                Singleton<CarPartsLoader>.Instance.LoadCarById(id);
            }
            else if (SceneManager.GetActiveScene().name.Equals(LoadSceneName))
            {
                Debug.Log("Save to PP");
                // A second call in LoadScene overwrites the stored id, so only the most recent
                // request survives.
                PlayerPrefs.SetString("NeedToLoadCarId", id);
            }
            else
            {
                Debug.LogError("ReceiverFromClient LoadTuning Error");
            }

        }

        /// <summary>
        /// The id is only logged, and the pending state is the int 1 under NeedToOpenAr rather than
        /// the id.
        /// </summary>
        public void OpenAr(string id) {

            Debug.Log("OpenAr " + id);

            if (SceneManager.GetActiveScene().name.Equals(MainSceneName))
            {
                Singleton<CarPartsLoader>.Instance.openAr = true;
                PlayerPrefs.DeleteKey("NeedToOpenAr");

                Singleton<CarPartsLoader>.Instance.OpenAr();

            }
            else if (SceneManager.GetActiveScene().name.Equals(LoadSceneName))
            {
                Debug.Log("Save to PP");
                PlayerPrefs.SetInt("NeedToOpenAr", 1);
            }
            else
            {
                Debug.LogError("ReceiverFromClient LoadTuning Error");
            }

        }



        public void LoadBrakes(string id)
        {
            Debug.Log("ReceiverFromClient LoadBrakes " + id);
            if (SceneManager.GetActiveScene().name.Equals(MainSceneName))
            {
                Debug.Log("Run Load");
                Singleton<CarPartsLoader>.Instance.brakesLoaded = true;
                PlayerPrefs.DeleteKey("NeedToLoadBrakesId");

                Singleton<CarPartsLoader>.Instance.LoadBrakesById(id);
            }
            else if (SceneManager.GetActiveScene().name.Equals(LoadSceneName))
            {
                Debug.Log("Save to PP");
                PlayerPrefs.SetString("NeedToLoadBrakesId", id);
            }
            else
            {
                Debug.LogError("ReceiverFromClient LoadWheel Error");
            }
        }

        public void LoadWheel(string id)
        {
            Debug.Log("ReceiverFromClient LoadWheel " + id);
            if (SceneManager.GetActiveScene().name.Equals(MainSceneName))
            {
                Debug.Log("Run Load");
                Singleton<CarPartsLoader>.Instance.wheelLoaded = true;
                // Wheels use the key "NeedToLoadDisksId", not a name ending in "Wheel".
                PlayerPrefs.DeleteKey("NeedToLoadDisksId");

                Singleton<CarPartsLoader>.Instance.LoadWheelsById(id);
            }
            else if (SceneManager.GetActiveScene().name.Equals(LoadSceneName))
            {
                Debug.Log("Save to PP");
                PlayerPrefs.SetString("NeedToLoadDisksId", id);
            }
            else
            {
                Debug.LogError("ReceiverFromClient LoadWheel Error");
            }
        }

        public void LoadTuning(string id)
        {
            Debug.Log("ReceiverFromClient LoadTuning " + id);
            if (SceneManager.GetActiveScene().name.Equals(MainSceneName))
            {
                Debug.Log("Run Load");
                Singleton<CarPartsLoader>.Instance.tuningLoaded = true;
                PlayerPrefs.DeleteKey("NeedToLoadTuningId");

                Singleton<CarPartsLoader>.Instance.LoadTuningById(id);
            }
            else if (SceneManager.GetActiveScene().name.Equals(LoadSceneName))
            {
                Debug.Log("Save to PP");
                PlayerPrefs.SetString("NeedToLoadTuningId", id);
            }
            else
            {
                Debug.LogError("ReceiverFromClient LoadTuning Error");
            }
        }


        /// <summary>
        /// The pref is written before the scene check, so a token received in LoadScene is kept in
        /// PlayerPrefs even though AccountManager is not told.
        /// </summary>
        public void SetToken(string token)
        {
            Debug.Log("ReceiverFromClient SetToken");

            PlayerPrefs.SetString("AccessToken", token);

            if (SceneManager.GetActiveScene().name.Equals(MainSceneName))
            {
                Debug.Log("Run UpdateToken");
                AccountManager.Instance.SetToken(token);
            }
        }

        public void ClearToken()
        {
            Debug.Log("ReceiverFromClient ClearToken");

            PlayerPrefs.SetString("AccessToken", string.Empty);

            if (SceneManager.GetActiveScene().name.Equals(MainSceneName))
            {
                Debug.Log("Run LogOut");
                AccountManager.Instance.LogOut();
            }
        }

        public void ShowWheelId()
        {
            Debug.Log("ReceiverFromClient ShowWheelId");
            Debug.Log(PlayerPrefs.GetString("logwheel"));
        }

        public void ShowTuningId()
        {
            Debug.Log("ReceiverFromClient ShowTuningId");
            Debug.Log(PlayerPrefs.GetString("logtuning"));
        }
    }

}
