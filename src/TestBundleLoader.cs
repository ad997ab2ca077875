/*
 * Requests the named bundle from BundleDownloader and passes itself as the IBundleDownloaded
 * handler. When ProceedBundle receives a completed bundle, it places a copy of each GameObject
 * asset under this object and then unloads the bundle.
 */
using System.Collections;
using UnityEngine;

public class TestBundleLoader : MonoBehaviour, IBundleDownloaded
{
    public string bundleName;
    public ulong udate;

    [ContextMenu("Load Inside")]
    public void Load()
    {
        if (Application.isEditor && !Application.isPlaying)
        {

            Debug.LogError("Should be run only in play mode");
            return;
        }

        ResourceObject resObject = new ResourceObject(bundleName, udate);
        BundleDownloader.Single.Download(
            resObject,
            null,
            args => { },
            this
            ,true
        );
    }

    public IEnumerator ProceedBundle(BundleDownloadingArgs args)
    {
        // Any event other than Completed ends the coroutine and leaves the bundle untouched.
        if (args.Action != BundleDownloadingArgs.EventType.Completed)
        {
            yield break;
        }
        AssetBundle ab = args.Bundle;
        foreach (var item in ab.GetAllAssetNames())
        {
            GameObject go = ab.LoadAsset(item) as GameObject;

            Debug.Log(item);

            // Only GameObjects are placed; a material or texture in the bundle is skipped.
            if (go != null)
                InstanceUnder(go, transform);
            go = null;
        }

        // Unload(false) releases the bundle but keeps the assets already loaded, so the copies
        // created above stay intact.
        ab.Unload(false);
        ab = null;
        bundleName = null;
        args = null;
    }

    private GameObject InstanceUnder(GameObject asset, Transform parent)
    {
        var instance = Instantiate(asset);
        instance.transform.SetParent(parent);
        // Resetting after SetParent puts each copy exactly at the parent's origin, with the
        // parent's orientation and scale.
        instance.transform.localScale = Vector3.one;
        instance.transform.localRotation = Quaternion.identity;
        instance.transform.localPosition = Vector3.zero;
        return instance;
    }
}
