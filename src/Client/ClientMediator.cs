/*
 * Static entry points that take an id or an access token, store what the rest of the app needs in
 * PlayerPrefs, and then load the scene at build index 1. LoadWheel and LoadTuning fetch JSON
 * through services on RootContainer.RC, save the raw JSON, and derive further keys from it before
 * the scene load, so every key is written first. SetToken and ClearToken update the AccessToken
 * pref and notify AccountManager only while the application is playing. LoadCar and LoadBrakes
 * only log the id and return false. The Show methods log the ids that the loaders stored under
 * "logwheel" and "logtuning".
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Tools;
using static apiDisk;
using System;
using System.Linq;
using static CarsButtonsPanel;
using Account;


namespace Client
{
    public class ClientMediator : MonoBehaviour
    {

        public static bool LoadCar(string id) {
            Debug.Log("LoadCar" + id);

            return false;
        }
        public static bool LoadBrakes(string id)
        {
            Debug.Log("LoadBrakes" + id);

            return false;
        }

        public static bool LoadWheel(string id) {

            string modelJson = RootContainer.RC.DiskApi.GetDisk(id);
            PlayerPrefs.SetString("saveDiskJson", modelJson);
            CarDisk carDisk = JsonUtility.FromJson<CarDisk>(modelJson);

            // If the disk JSON lists the diameters reversed, they are swapped so that maxD >=
            // minD, for example maxD 15 and minD 18 become maxD 18 and minD 15.
            if (carDisk.maxD < carDisk.minD)
            {
                int oldMaxD = carDisk.maxD;
                carDisk.maxD = carDisk.minD;
                carDisk.minD = oldMaxD;
            }


            float maxScale = 1f;

            // A single diameter is scaled as given, while a range is scaled one below its maximum:
            // 17–17 uses ScaleForDiameter(17), and 15–18 uses ScaleForDiameter(17).
            if (carDisk.maxD == carDisk.minD)
            {
                maxScale = scaleDiskAction.ScaleForDiameter(carDisk.maxD);
            }
            else
            {
                maxScale = scaleDiskAction.ScaleForDiameter(carDisk.maxD - 1);
            }

            PlayerPrefs.SetFloat("floatKeyDisk", maxScale);
            scaleDiskAction.SetDiameter(maxScale);

            // toyN is read only after SetDiameter has run with the new scale.
            PlayerPrefs.SetInt("intKeyDisk", scaleDiskAction.toyN);

            PlayerPrefs.SetString("logwheel", id);

            SceneManager.LoadScene(1);

            Debug.Log("LoadWheel = " + id);

            return true;
        }

        public static bool LoadTuning(string id) {
            string modelJson = RootContainer.RC.Tuning.GetTuningJson(id, true, false);
            PlayerPrefs.SetString("saveCarJson", modelJson);
            PlayerPrefs.SetString("ModelId", id);

            CarKuzov kuzov = JsonUtility.FromJson<CarKuzov>(modelJson);
            // The loop does not break, so if several brand names occur in kuzov.name the last
            // matching index is stored; if none match, CurrentCarId keeps its previous value and
            // Save is not called here.
            for (int brandIndex = 0; brandIndex < RootContainer.RC.Cars.brands.Length; brandIndex++)
            {
                if (kuzov.name.Contains(RootContainer.RC.Cars.brands[brandIndex].name))
                {
                    PlayerPrefs.SetInt("CurrentCarId", brandIndex);
                    PlayerPrefs.Save();
                }
            }

            PlayerPrefs.SetString("logtuning", id);

            SceneManager.LoadScene(1);

            Debug.Log("LoadTuning = " + id);

            return true;
        }


        public static void SetToken(string token)
        {
            Debug.Log("Client SetToken");

            PlayerPrefs.SetString("AccessToken", token);

            // Outside play mode only the pref changes and AccountManager is not touched.
            if (Application.isPlaying)
            {
                AccountManager.Instance.UpdateProfile();
            }
            else
            {
                
            }

            SceneManager.LoadScene(1);
        }

        public static void ClearToken()
        {
            Debug.Log("Client ClearToken");

            PlayerPrefs.SetString("AccessToken", string.Empty);

            if (Application.isPlaying) {
                AccountManager.Instance.LogOut();
            } else {
            }

            SceneManager.LoadScene(1);
        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.G))
            {
            }

            if (Input.GetKeyDown(KeyCode.F9))
            {
                
            }

            if (Input.GetKeyDown(KeyCode.F10))
            {
                
            }
        }

        public static void ShowWheelId()
        {
            Debug.Log(PlayerPrefs.GetString("logwheel"));
        }

        public static void ShowTuningId() {
            Debug.Log(PlayerPrefs.GetString("logtuning"));
        }
    }

}
