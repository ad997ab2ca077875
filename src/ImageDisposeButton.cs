/*
 * An ImageButton that loads its image only when shown and releases it when hidden or disabled.
 * wasActive records whether a load has started for the current showing. ShowImage loads once per
 * showing. HideImage disables the image, stops the load, disposes the cache entry and clears
 * wasActive, so a later Show reloads through the same CachedImage object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class ImageDisposeButton : ImageButton
{
    public object MyExtra = string.Empty;

    public string image = string.Empty;

    public string udate = string.Empty;

    protected Coroutine loadingCoroutine;

    protected bool wasActive = false;

    public void SetExtra(object extra)
    {
        MyExtra = extra;
    }

    protected virtual void OnDisable()
    {
        if (!wasActive)
            return;

        HideImage();
    }

    public void HideImage()
    {
        if (cachedImage == null)
            return;

        if (!wasActive) 
            return;

        MyImage.enabled = false;
        DropLoading();
        cachedImage.Dispose();
        wasActive = false;
    }

    public virtual void Show()
    {
        StartCoroutine(ShowImage());
    }

    public virtual IEnumerator ShowImage()
    {
        if (cachedImage != null && !wasActive)
        { 
            // wasActive is set before the load yields, so repeated Show calls while it loads do
            // not start a second load.
            wasActive = true;
            DropLoading();
            yield return LoadImage();
        }
    }

    public override bool SetImage(ResourceObject img)
    {
        DropLoading();
        return base.SetImage(img);
    }

   protected void DropLoading()
    {
        if (loadingCoroutine != null)
            StopCoroutine(loadingCoroutine);
        loadingCoroutine = null;
    }
}
