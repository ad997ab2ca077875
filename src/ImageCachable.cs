/*
 * Shows a remote image in a UI Image. SetImage swaps in a CachedImage for the resource and
 * disposes the old one; LoadImage then loads its texture and fades the sprite in. LoadImage stops
 * any load still running before it starts LoadImageNested, so only the latest request finishes.
 * The Image stays disabled until its texture arrives.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class ImageCachable : MonoBehaviour
{
    public Image MyImage;

    protected CachedImage cachedImage;

    public bool Error;

    protected Coroutine currentLoading = null;

    bool loaded = false;

    public float ShowTime = 0.75f;

    private bool wasCompleted = true;

    public ResourceObject ImageResource { get; protected set; }
    

    public virtual void Start()
    {
        MyImage.enabled = false;
    }

    public virtual bool SetImage(ResourceObject img)
    {
        MyImage.enabled = false;
        if (cachedImage != null)
        {
            cachedImage.Dispose();
            cachedImage = null;
            loaded = false;
        }
        ImageResource = img;
        // SetImage only prepares the resource; LoadImage has to follow for anything to show.
        cachedImage = new CachedImage(img);
        return true;
    }

    public virtual IEnumerator LoadImage()
    {
        wasCompleted = false;

        if (currentLoading != null)
        {
            // Stopping the earlier load keeps an older texture from arriving later and overwriting
            // the new one.
            StopCoroutine(currentLoading);
            currentLoading = null;
        }

        currentLoading = StartCoroutine(LoadImageNested());
        yield return currentLoading;
        // If another LoadImage stops this load, the coroutine never resumes here and wasCompleted
        // stays false.
        wasCompleted = true;
    }

    public IEnumerator LoadIfImageDisable()
    {
        // Needs a MenuButton on the same object, and it skips the load when that button's image
        // string is empty.
        if(GetComponent<MenuButton>().image != string.Empty)
        {
            SetImage( new ResourceObject( GetComponent<MenuButton>().image, GetComponent<MenuButton>().udate ));
            StartCoroutine( LoadImage() );
        }
        yield return null;
    }

    protected virtual IEnumerator LoadImageNested()
    {
        MyImage.enabled = false;

        if (cachedImage == null)
        {
            // Error is set when LoadImage runs before SetImage has supplied a resource.
            Error = true;
            yield break;
        }

        MyImage.enabled = false;

        yield return cachedImage.LoadTexture();

        ImageLoaded(cachedImage.MyTexture);
    }

    public virtual void ImageLoaded(Texture2D texture)
    {
        // The sprite is built from cachedImage.MyTexture, not from the parameter.
        // SpriteFromTexture returns null for a null texture.
        MyImage.sprite = Util.SpriteFromTexture(cachedImage.MyTexture);
        
        var color = MyImage.color;
        // Alpha starts at 0 and DOFade tweens it to 1 over ShowTime seconds, which is 0.75 by
        // default.
        color.a = 0;
        MyImage.color = color;
        MyImage.enabled = true;

        MyImage.DOFade(1, ShowTime);

        loaded = true;
    }

    public virtual void OnDestroy()
    {
        StopAllCoroutines();

        if (cachedImage != null)
        {
            cachedImage.Dispose();
            cachedImage = null;
            loaded = false;
        }

    } 
}
