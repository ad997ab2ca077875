/*
 * Static readers for the PlayerPrefs keys the client code writes; each returns its value as a
 * string except GetCurrentId, which returns the int.
 */
using UnityEngine;

namespace Dev
{
    public class PlayerPrefsTools
    {
        public static void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
        }

        public static string GetSaveDiskJson()
        {
            return PlayerPrefs.GetString("saveDiskJson");
        }

        public static string GetIntKeyDisk()
        {
            // A missing int key reads as PlayerPrefs' default 0, so this returns "0" rather than
            // an empty string.
            return PlayerPrefs.GetInt("intKeyDisk").ToString();
        }

        public static string GetSaveCarJson()
        {
            return PlayerPrefs.GetString("saveCarJson");
        }

        public static string GetModelId()
        {
            return PlayerPrefs.GetInt("ModelId").ToString();
        }

        public static string GetBrakes()
        {
            return PlayerPrefs.GetString("Brakes");
        }

        public static string GetBrakesColor()
        {
            return PlayerPrefs.GetString("BrakesColor");
        }

        public static int GetCurrentId()
        {
            return PlayerPrefs.GetInt("CurrentCarId");
        }

    }
}
