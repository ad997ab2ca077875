/*
 * Shows a downloaded banner texture on this object's MaterialInstance material, and Id chooses
 * which banner entry it displays. The nested class is the serialized banner record from the API.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(MaterialInstance))]
public class BanerImage : MonoBehaviour
{

    [Serializable]
    public class BanerApiImage
    {
        public int id;
        public string ios;
        public string android;
        public ulong udate_ios;
        public ulong udate_android;

        /// <summary>
        /// Android gets the android fields; every other platform, the editor included, falls
        /// through to the ios ones. GetBundle below follows the same rule.
        /// </summary>
        public ulong GetUDate()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                {
                    return udate_android;
                }
            }

            return udate_ios;
        }

        public string GetBundle()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                {
                    return android;
                }
            }

            return ios;
        }
    }

    public int Id;

    public void SetImage(Texture2D texture)
    {
        GetComponent<MaterialInstance>().MyMaterial.mainTexture = texture;
    }
}
