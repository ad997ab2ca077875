/*
 * Holds one texture loaded from a ResourceObject without caching. LoadTexture first destroys any
 * earlier texture, loads through ImageLoader and keeps the result only if it is non-null. Dispose
 * destroys the texture and clears the field.
 */
using System;
using System.Collections;
using UnityEngine;

public class CachedImage : IDisposable
{
    public Texture2D MyTexture;

    private ResourceObject resource;

    public CachedImage(ResourceObject resource)
    {
        this.resource = resource;
    }

    public IEnumerator LoadTexture()
    {
        Dispose();

        if (resource == null)
            yield break;

        using (ImageLoader imgLoader = new ImageLoader(resource, CacheStyle.None))
        {
            yield return imgLoader.Load();

            Texture2D tex = imgLoader.MyTexture;

            if (tex == null)
                yield break;

            MyTexture = tex;
        }
        
    }

    #region Implementation of IDisposable

    public void Dispose()
    {
        
        if (MyTexture == null)
            return;

        // The true argument allows the texture to be destroyed even if it is an asset.
        GameObject.DestroyImmediate(MyTexture, true);
        MyTexture = null;
    }

    #endregion
}
