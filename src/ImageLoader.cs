using UnityEngine;

/// <summary>
/// Loads one image from a resource, from the local cache or over the network, as a coroutine;
/// Dispose releases any pending request.
/// </summary>
public class ImageLoader : System.IDisposable {
    private UnityEngine.WWW myWWW;
    private Texture2D myTexField = null;

    /// <summary>
    /// Reading hands ownership of the texture to the caller and clears the field, so a second read
    /// returns null.
    /// </summary>
    public Texture2D MyTexture { get {
            var t = this.myTexField; //steal it
            this.myTexField = null; //assume nobody else has it
            return t;
        } }

    private ResourceObject resource;

    private CacheStyle cache;

    public ImageLoader(ResourceObject res, CacheStyle cache=CacheStyle.None) {
        this.resource = res;
        this.cache = cache;
    }

    /// <summary>
    /// Constructs the URL and creates the WWW Connection through unity and returns it.
    /// </summary>
    /// <returns>The url.</returns>
    public WWW CreateUrl() {
		var headers = new System.Collections.Generic.Dictionary<string, string>();
		headers.Add("Authorization", ApiRequestUtil.GetBasicAuth());
		headers.Add("apptoken", "YOUR_APP_TOKEN");
        return new WWW(ApiRequestUtil.ModifyUrl(resource.url, false), null, headers);
    }

    /// <summary>
    /// Loads the image from the local cache when allowed and valid, otherwise downloads it
    /// and writes it to the cache when allowed.
    /// </summary>
    /// <returns>Coroutine enumerator.</returns>
    public System.Collections.IEnumerator Load() {
        // Cache is read only for styles ordered below Write, and only when the resource reports
        // its cached copy as valid.
        if(cache < CacheStyle.Write && resource.CacheValid()) {
            myWWW = new UnityEngine.WWW(resource.GetLocalPath());
            yield return myWWW;
            ImageFromWWW(true); //leict cached true
            // A failed cache read falls through to the network download below.
            if(myTexField) {
                Debug.LogFormat("Loaded image from cache");
                yield break;
            }
            Debug.LogFormat("Unable to load image from cache: {0}, because {1}", resource.GetLocalPath(), myWWW.error);
            myWWW.Dispose();
        }

        myWWW = this.CreateUrl();
        yield return myWWW;
        ImageFromWWW();

        // Writes the downloaded image back as PNG only for styles ordered below Read; a write
        // failure is logged and the texture is still kept.
        if(this.myTexField != null && cache < CacheStyle.Read) {
            try {
                resource.SaveToCache(myTexField.EncodeToPNG());
            } catch(System.Exception e) {
                Debug.LogErrorFormat("Unable to write cached image to {0}", e);
            }
        }
    }

    /// <summary>
    /// Returns false on a request error and destroys any texture already held, so MyTexture then
    /// yields null.
    /// </summary>
    private bool ImageFromWWW(bool cached=false) {
        if(!string.IsNullOrEmpty(myWWW.error)) {
            if(myTexField != null)
                GameObject.DestroyImmediate(myTexField);
            Debug.LogErrorFormat("Unable to LoadFromWWW image {0}, Error: {1}, Cached: {2}", resource.GetLocalPath(), myWWW.error, cached);
            return false;
        }
        // A 0x0 texture is enough because LoadImageIntoTexture resizes it to the image.
        if(myTexField == null)
            myTexField = new Texture2D(0, 0, TextureFormat.RGBA32, false);
        myWWW.LoadImageIntoTexture(myTexField);
        // The request is released here, so Dispose afterwards has nothing to free.
        myWWW.Dispose();
        myWWW = null;
        return true;
    }

    public void Dispose() {
        if(myWWW != null) {
            myWWW.Dispose();
            myWWW = null;
        }
    }
}
