/*
 * Runs asset bundle downloads, one coroutine per resource, and reports their events. Download
 * records a BundleDownloaderObject for the resource in Objects, turns away a second request for
 * that resource while the first is running, and starts DownloadBundle. That coroutine has a
 * BundleLoader check its cache, otherwise downloads while reporting progress each frame. It then
 * sends Completed to the persistent handlers, waits for the parent's ProceedBundle, calls the
 * caller's handler and drops the entry. Persistent handlers hear every download, while a caller's
 * handler hears only its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Object = System.Object;

/// <summary>
/// Payload for each download event. Extra carries back the object the caller passed to Download.
/// </summary>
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
    /// <summary>
    /// Starts as a no-op so it can be invoked without a null check. Download adds the caller's
    /// handler onto it.
    /// </summary>
    public BundleDownloader.BundleDownloadingEvent handler = (a) => { };
}

public class BundleDownloader : MonoBehaviour {
	public Dictionary<ResourceObject, BundleDownloaderObject> Objects;
    public delegate void BundleDownloadingEvent(BundleDownloadingArgs args);
    private event BundleDownloadingEvent PersistantHandler = (a) => { };
   
    float progress = -1;

	void Awake () {
		this.Objects 	= new Dictionary<ResourceObject, BundleDownloaderObject> ();
        // Objects is created only here, so Download needs Awake to have run first. Single points
        // at the latest instance to wake.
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
    /// Returns false and starts nothing when the resource is null or is already in Objects.
    /// </summary>
    public bool Download(ResourceObject bundle, Object extra, BundleDownloadingEvent handler, IBundleDownloaded parent, bool autoUnload = true) {
		if (bundle == null) {
			Debug.LogErrorFormat ("Not starting download because {0} and bundle {1}", CanDownload (), bundle);
			return false;
		}
		BundleDownloaderObject entry = null;
		if (Objects.TryGetValue (bundle, out entry)) {
			Debug.LogErrorFormat ("Bundle already downloading {0}", bundle.url);
			return false;
		} else {
			Objects.Add (bundle, new BundleDownloaderObject() { parent = parent, extra = extra });
		}
		if (handler != null) {
            Objects[bundle].handler += handler;
		}
		StartCoroutine (DownloadBundle (bundle, autoUnload));
		return true;
    }

    IEnumerator DownloadBundle(ResourceObject bundleResource, bool autoUnload)
    {
        AssetBundle loadedBundle = null;
        var entry = Objects[bundleResource];
        PersistantHandler(new BundleDownloadingArgs { Action = BundleDownloadingArgs.EventType.Started, Extra = entry.extra });
		BundleLoader Loader = null;
		using(Loader = new BundleLoader (bundleResource, autoUnload, CacheStyle.None)) {
            // When the cache check yields a bundle, the download loop is skipped and no Progress
            // events are sent.
            yield return Loader.CheckCache();

            if (Loader.loadedBundle == null)
			{
				yield return Loader.CreateUrl ();
                while (!Loader.DoneOrError) {
                    progress = Loader.Progress;
					BundleDownloadingArgs progressArgs = new BundleDownloadingArgs() { Action = BundleDownloadingArgs.EventType.Progress, Progress = progress, Extra = entry.extra };
                    PersistantHandler(progressArgs);
                    entry.handler(progressArgs);
                    yield return new WaitForEndOfFrame();
				}
				if (!String.IsNullOrEmpty(Loader.Error))
				{
					// Error goes only to the persistent handlers here. The coroutine still goes on
					// to send Completed, possibly with a null Bundle.
					PersistantHandler(new BundleDownloadingArgs { Action = BundleDownloadingArgs.EventType.Error, Progress = -1, Extra = entry.extra, Error = Loader.Error});
				}
				yield return Loader.DownloadComplete ();
			}
			loadedBundle = Loader.loadedBundle;
			BundleDownloadingArgs args = new BundleDownloadingArgs() { Action = BundleDownloadingArgs.EventType.Completed, Progress = 1, Bundle = loadedBundle, BundleName = Loader.bundleName, Extra = entry.extra };
            PersistantHandler(args);
            if (entry.parent != null)
            {
                yield return StartCoroutine(entry.parent.ProceedBundle(args));
            }
            // A download that gave no bundle ends with Error for the caller's handler.
            entry.handler(loadedBundle != null ? args : new BundleDownloadingArgs { Action = BundleDownloadingArgs.EventType.Error, Progress = -1, Extra = entry.extra, Error = "no bundle from " + bundleResource.url });
		    // The entry is removed last, which lets the same resource be downloaded again
		    // afterwards.
		    DetachCustomHandler(bundleResource);
            loadedBundle = null;
        }
		Loader = null;
        bundleResource = null;
        loadedBundle = null;
        // Once the loader is disposed, this forces a collection and unloads unused assets.
        GC.Collect();
        Resources.UnloadUnusedAssets();
	}
    void DetachCustomHandler(ResourceObject bundle)
    {
		BundleDownloaderObject entry = null;
		if (!Objects.TryGetValue (bundle, out entry)) {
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
