/*
 * Keyboard shortcuts that save a disk or tuning JSON into PlayerPrefs and then load build scene 1;
 * F9 uses disk id "41" and F10 uses tuning id "20".
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class QUARERALoadCarScene : MonoBehaviour
{
    public GameObject a;

    public bool LoadWheel(string diskId)
    {
        string disk = RootContainer.RC.DiskApi.GetDisk(diskId);
        // Written before the scene load so the next scene can read it under the SaveDiskJson key.
        PlayerPrefs.SetString("saveDiskJson", disk);
        SceneManager.LoadScene(1);
        return true;
    }

    private bool LoadTuning(string tuningId)
    {
        string tuningJson = RootContainer.RC.Tuning.GetTuningJson(tuningId, false, false);
        PlayerPrefs.SetString("saveCarJson", tuningJson);
        Debug.Log(tuningJson);
        SceneManager.LoadScene(1);
        return true;
    }

    private void LoadCarScene()
    {
        SceneManager.LoadScene(1);
    }

    private void LoadEmptyScene()
    {
        SceneManager.LoadScene(0);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.F9))
        {
            LoadWheel("41");
        }

        if (Input.GetKeyDown(KeyCode.F10))
        {
            LoadTuning("20");
        }
    }
}
