/*
 * Loads an AssetBundle for a ResourceObject, either from the local cache or by download, and
 * decrypts the bytes with AES when it can. To download, a caller starts CreateUrl, polls Progress
 * or DoneOrError, and then runs DownloadComplete. That step loads the bundle and caches the raw
 * downloaded bytes, which CheckCache later decrypts again when it loads from a valid cache. The
 * request in myWWW is shared by the properties and is set to null once it is used or fails.
 * Dispose unloads the bundle only when autoUnload is set.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class BundleLoader : IDisposable
{
    /// <summary>
    /// Decrypt turns Key and IV into ASCII bytes, so Key must be 32 characters to fit the 256-bit
    /// key size and IV 16 characters to fit the 128-bit block.
    /// </summary>
    public static string Key = "PLACEHOLDER_KEY_0000000000000000";
    public static string IV = "PLACEHOLDER_IV00";
    const string userAndPass = "user:PASSWORD_PLACEHOLDER";

    public string bundleName = string.Empty;

    private WWW myWWW;
    private ResourceObject resource;
    private CacheStyle cache;
    public AssetBundle loadedBundle { get; protected set; }
    protected bool autoUnload;

    public BundleLoader(ResourceObject resource, bool autoUnload, CacheStyle cache = CacheStyle.None)
    {
        try
        {
            // If the URL cannot be parsed, the error is logged, bundleName stays empty and
            // construction carries on.
            bundleName = Path.GetFileName(new Uri(resource.url).LocalPath);
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("Unable to get bundle name from {0}, Error: {1}", resource.url, e);
        }

        this.autoUnload = autoUnload;
        this.cache = cache;
        this.resource = resource;
    } 

    /// <summary>
    /// Progress is on a 0–100 scale. It reads 0 before CreateUrl and 100 once the request is done
    /// or has failed; a request at 0.4 progress reads 40.
    /// </summary>
    public float Progress
    {
        get
        {
            if (myWWW == null)
                return 0;

            if (myWWW.isDone || !string.IsNullOrEmpty(myWWW.error))
                return 100;

            return myWWW.progress * 100;
        }
    }

    /// <summary>
    /// This is true when there is no request, so it reads done both before CreateUrl and after
    /// DownloadComplete has released myWWW.
    /// </summary>
    public bool DoneOrError
    {
        get
        {
            if (myWWW == null)
                return true;

            return myWWW.isDone || !string.IsNullOrEmpty(myWWW.error);
        }
    }

    public string Error
    {
        get
        {
            if (myWWW == null)
                return null;

            return myWWW.error;
        }
    }

    public IEnumerator CheckCache()
    {
        // The cache is skipped entirely for CacheStyle.Download or any later value in the enum.
        if (cache >= CacheStyle.Download)
            yield break;
        
        if (loadedBundle != null)
            Dispose();

        if (!resource.CacheValid())
            yield break;

        var cachedPath = resource.GetLocalPath().Replace("file://", string.Empty);
        var loadRequest = new AssetBundleCreateRequest();
        try
        {
           // If reading the file or decrypting it throws, the file is loaded as a bundle that was
           // never encrypted.
           loadRequest = AssetBundle.LoadFromMemoryAsync(Decrypt(File.ReadAllBytes(cachedPath)));
        }
        catch
        {
           loadRequest = AssetBundle.LoadFromFileAsync(cachedPath);
        }
        yield return loadRequest;

        // loadedBundle is null if Unity could not load the bundle.
        loadedBundle = loadRequest.assetBundle;
    }

    /// <summary>
    /// Uses AES-256 in CBC mode with PKCS7 padding. TransformFinalBlock throws when the input is
    /// not a whole number of 16-byte blocks or the padding is invalid. Callers catch that and load
    /// the raw bytes instead.
    /// </summary>
    public static byte[] Decrypt(byte[] encrypted)
    {
        byte[] decrypted = encrypted;
        var rijndael = new AesCryptoServiceProvider
        {
            BlockSize = 128,
            KeySize = 256,
            Key = Encoding.ASCII.GetBytes(Key),
            IV = Encoding.ASCII.GetBytes(IV),
            Padding = PaddingMode.PKCS7,
            Mode = CipherMode.CBC
        };
        ICryptoTransform decryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV);
        decrypted = decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length);
        decryptor.Dispose();
        return decrypted;
    }

    public IEnumerator DownloadComplete()
    {
        // DownloadComplete needs the request from CreateUrl, and that request must already be
        // finished.
        if (!string.IsNullOrEmpty(myWWW.error))
        {
            Debug.LogErrorFormat("Unable to load asset: {0}, url = {1}", myWWW.error, myWWW.url);
            Debug.Log("1");
            myWWW.Dispose();
            myWWW = null;
            yield break;
        }

        // A response with no bytes is treated as a failure, and no bundle is set.
        if (myWWW.bytesDownloaded <= 0)
        {
            Debug.LogWarning("Hey, LoadBundleFormWWW setting bundle to null");
            Debug.Log("2");
            myWWW.Dispose();
            myWWW = null;
            yield break;
        }

       // The bytes are copied out before the request is disposed. These undecrypted bytes are what
       // gets cached.
       byte[] bytes = myWWW.bytes;
        myWWW.Dispose();
        myWWW = null;
        AssetBundleCreateRequest rq = new AssetBundleCreateRequest();
        try
        {
           rq = AssetBundle.LoadFromMemoryAsync(Decrypt(bytes));
        }
        catch
        {
           rq = AssetBundle.LoadFromMemoryAsync(bytes);
        }
        yield return rq;
        loadedBundle = rq.assetBundle;

        // The cache is written only when the bundle loaded, so a download that fails to load is
        // never cached.
        if (loadedBundle != null)
        {
            try
            {
                resource.SaveToCache(bytes);
            }
            catch(Exception e)
            {
                Debug.LogErrorFormat("Unable to write cached bundle {0}", e);
            }
        }
        rq = null;
        bytes = null;
        // References to the byte arrays are dropped first so this collection can reclaim them.
        GC.Collect();
    }

    public IEnumerator CreateUrl()
    {
        var headers = new Dictionary<string, string>();
        headers.Add("Authorization", ApiRequestUtil.GetBasicAuth());

        headers.Add("apptoken", "APP_TOKEN_PLACEHOLDER");
        // WWW starts the request as soon as it is constructed, so the yield below only hands
        // control back for one frame.
        myWWW = new WWW(ApiRequestUtil.ModifyUrl(resource.url, false), null, headers);

        yield return null;
    }

    public void Dispose()
    {
        if (myWWW != null)
        {
            myWWW.Dispose();
            myWWW = null;
        }

        if (loadedBundle != null && autoUnload)
        {
            // Unload(false) frees the bundle but keeps any assets already loaded from it alive.
            loadedBundle.Unload(false);
            loadedBundle = null;
        }
        else
        {
            Debug.Log("unable to dispose, bundle == null");
        }
        GC.Collect();
        Resources.UnloadUnusedAssets();
    }
}
