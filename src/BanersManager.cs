/*
 * Loads the banner list through ApiFactory.BanersRequest and fetches a bundle for each banner that
 * has at least one matching BanerImage in Baners. Each download passes the banner id as its extra
 * value and this object as its handler. ProceedBundle later receives the finished bundle, loads
 * the Banner_ texture for that id and sets it on every image with the same Id.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class BanersManager : MonoBehaviour, IBundleDownloaded
{
    public BanerImage.BanerApiImage[] baners;

    [SerializeField]
    protected List<BanerImage> Baners = new List<BanerImage>();

    /// <summary>
    /// Both coroutines issue the same request; only LoadBaners starts downloads, while LoadBanersList
    /// just keeps the raw list in the public field.
    /// </summary>
    void Start()
    {
        StartCoroutine(LoadBaners());
        StartCoroutine(LoadBanersList());
    }

    IEnumerator LoadBanersList()
    {
        var request = ApiFactory.BanersRequest(0);
        yield return request.MakeRequest();
        baners = request.Data;
    }

    IEnumerator LoadBaners()
    {
        var request = ApiFactory.BanersRequest(0);
        yield return request.MakeRequest();

        var data = request.Data;

        if (data == null) 
            yield break;

        for (int i = 0; i < data.Length; i++)
        {
            var banerImage = data[i];

            if (banerImage == null)
                continue;

            var id = banerImage.id;

            // Banners with no matching BanerImage are skipped, so no bundle is downloaded that
            // nothing could display.
            var banerImagesCount = Baners.Count(x => x != null && x.Id == id);

            if (banerImagesCount <= 0)
            {
                Debug.LogWarningFormat("No banners for id {0}", id);
                continue;
            }

            
            // The bundle path and update value come from BanerApiImage, so Android and other
            // platforms fetch different bundles.
            var resource = new ResourceObject(banerImage.GetBundle(), banerImage.GetUDate());

            BundleDownloader.Single.Download(resource,
                                             id, 
                                             args =>
                                             {
                                                 if (args.Action == BundleDownloadingArgs.EventType.Progress)
                                                     return;
                                                    
                                             }, this, true);

        }
    }
    

    #region Implementation of IBundleDownloaded

    public IEnumerator ProceedBundle(BundleDownloadingArgs args)
    {
        // Progress and other non-completed events end here; only a completed download goes on to
        // load the texture.
        if (args.Action != BundleDownloadingArgs.EventType.Completed)
            yield break;

        var bundle = args.Bundle;

        if (bundle == null)
        {
            Debug.LogError("Null bundle? o_O");
            yield break;
        }

        // Extra holds the id that LoadBaners passed to Download, boxed, so it is unboxed back to
        // an int.
        var id = (int) args.Extra;

        // The asset name is built from the id, so banner 7 must contain a Texture2D named
        // Banner_7.
        AssetBundleRequest textureRequest = bundle.LoadAssetAsync(string.Format("Banner_{0}", id), typeof (Texture2D));
        yield return textureRequest;

        Texture2D texture = null;
            
        if (textureRequest.asset != null)
        {
            texture = textureRequest.asset as Texture2D;
        }
        else
        {
            Debug.LogErrorFormat("Unable to get bundle for banner {0}", id);
        }

        if (texture == null) 
            yield break;

        // Every image that shares the id receives the same texture instance.
        var images = Baners.Where(x => x != null && x.Id == id).ToArray();

        if (images == null || images.Length <= 0)
            yield break;

        foreach (var image in images)
        {
            image.SetImage(texture);
        }
    }
    #endregion
}   
