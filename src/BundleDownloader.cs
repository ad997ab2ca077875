using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Object = System.Object;

public class BundleDownloadingArgs
{
    public enum EventType
    {
        Error,
        Completed,
        Progress,
        Unknown,
        Started,
    }   
    public EventType Action = EventType.Unknown;
    public Object Extra;
    public string BundleName;
    public AssetBundle Bundle;
    public float Progress;    
    public string Error;
}

public class BundleDownloaderObject {
	public IBundleDownloaded parent;
    public BundleLoader loader;
    public object extra;
    public BundleDownloader.BundleDownloadingEvent handler = (a) => { };
}

public class BundleDownloader : MonoBehaviour {
	public Dictionary<ResourceObject, BundleDownloaderObject> Objects;
    public delegate void BundleDownloadingEvent(BundleDownloadingArgs args);
    /// <summary>
    /// Starts with an empty delegate so that calling the event never needs a null check.
    /// </summary>
    private event BundleDownloadingEvent PersistantHandler = (a) => { };
   
    float progress = -1;

	void Awake () {
		this.Objects 	= new Dictionary<ResourceObject, BundleDownloaderObject> ();
        Single = this;
    }

    public static BundleDownloader Single { get; protected set; }

    public void SetupPersistantHandler(BundleDownloadingEvent handler)
    {
        if (handler == null)
            return;
        PersistantHandler += handler;
    }

    public void RemovePersistantHandler(BundleDownloadingEvent handler)
    {
        if (handler == null)
            return;
        PersistantHandler -= handler;
    }

    /// <summary>
    /// Refuses a null bundle or one already in Objects. A bundle can run again only after the
    /// download finishes and its entry is removed.
    /// </summary>
    public bool Download(ResourceObject bundle, Object extra, BundleDownloadingEvent evHandler, IBundleDownloaded dParent, bool autoUnload = true) {
		if (bundle == null) {
			Debug.LogErrorFormat ("Not starting download because {0} and bundle {1}", CanDownload (), bundle);
			return false;
		}
		BundleDownloaderObject tBundleDownObj = null;
		if (Objects.TryGetValue (bundle, out tBundleDownObj)) {
			Debug.LogErrorFormat ("Bundle already downloading {0}", bundle.url);
			return false;
		} else {
			Objects.Add (bundle, new BundleDownloaderObject() { parent = dParent, extra = extra });
		}
		if (evHandler != null) {
            Objects[bundle].handler += evHandler;
		}
		StartCoroutine (DownloadBundle (bundle, autoUnload));
		return true;
    }

    IEnumerator DownloadBundle(ResourceObject bundleResource, bool autoUnload)
    {
        AssetBundle loadedBundle = null;
        var dObject = Objects[bundleResource];
        PersistantHandler(new BundleDownloadingArgs { Action = BundleDownloadingArgs.EventType.Started, Extra = dObject.extra });
		BundleLoader Loader = null;
		using(Loader = new BundleLoader (bundleResource, autoUnload, CacheStyle.None)) {
            // Tries the cache first. The network path runs only when no bundle came back from the
            // cache.
            yield return Loader.CheckCache();

            if (Loader.loadedBundle == null)
			{
				yield return Loader.CreateUrl ();
                // Sends a progress event once per frame until the loader finishes or fails.
                while (!Loader.DoneOrError) {
                    progress = Loader.Progress;
					BundleDownloadingArgs tArgs = new BundleDownloadingArgs() { Action = BundleDownloadingArgs.EventType.Progress, Progress = progress, Extra = dObject.extra };
                    PersistantHandler(tArgs);
                    dObject.handler(tArgs);
                    yield return new WaitForEndOfFrame();
				}
				if (!String.IsNullOrEmpty(Loader.Error))
				{
					PersistantHandler(new BundleDownloadingArgs { Action = BundleDownloadingArgs.EventType.Error, Progress = -1, Extra = dObject.extra, Error = Loader.Error});
				}
				yield return Loader.DownloadComplete ();
			}
			loadedBundle = Loader.loadedBundle;
			BundleDownloadingArgs args = new BundleDownloadingArgs() { Action = BundleDownloadingArgs.EventType.Completed, Progress = 1, Bundle = loadedBundle, BundleName = Loader.bundleName, Extra = dObject.extra };
            PersistantHandler(args);
            if (dObject.parent != null)
            {
                // Waits for the parent to process the bundle before the caller's handler runs and
                // before the entry is removed.
                yield return StartCoroutine(dObject.parent.ProceedBundle(args));
            }
            // A download that gave no bundle ends with Error for the caller's handler.
            dObject.handler(loadedBundle != null ? args : new BundleDownloadingArgs { Action = BundleDownloadingArgs.EventType.Error, Progress = -1, Extra = dObject.extra, Error = "no bundle from " + bundleResource.url });
		    // Removing the entry here is what lets the same bundle be downloaded again.
		    DetachCustomHandler(bundleResource);
            loadedBundle = null;
        }
		Loader = null;
        bundleResource = null;
        loadedBundle = null;
        // Collecting garbage and unloading unused assets after every download frees the bundle
        // memory, but both calls are expensive.
        GC.Collect();
        Resources.UnloadUnusedAssets();
	}
    void DetachCustomHandler(ResourceObject bundle)
    {
		BundleDownloaderObject tRObject = null;
		if (!Objects.TryGetValue (bundle, out tRObject)) {
			return;
		}
		Objects.Remove (bundle);
    }
	public bool CanDownload() {
		return true;
	}
	public bool IsDownloading() {
		return false;
	}

}
