/*
 * A scrolling menu button that starts loading its image the first time either horizontal edge
 * enters the bounds region. Start and OnDisable are overridden with empty bodies, so the image is
 * neither hidden at start nor released on disable. OnEnable reloads the image when newImages is
 * set and the Image component is disabled.
 */
using UnityEngine;
using Assets.Scripts.Pelvavik.UI;
using UnityEngine.Networking;
using UnityEngine.Events;

public class MenuButton : ImageDisposeButton
{
    public BoundsTransform bounds;
    public object NestedObject;
    public float xMin;
    public float xMax;
   
    public override void Start()
    {}

    public void OnEnable()
    {
        if (image != string.Empty && !this.GetComponent<UnityEngine.UI.Image>().enabled && RootContainer.RC.newImages)
        {
            this.GetComponent<ImageCachable>().SetImage(new ResourceObject(image, udate));
            StartCoroutine(this.GetComponent<ImageCachable>().LoadImage());
        }
    }

    protected override void OnDisable()
    { }

    protected virtual void Update()
    {
        bool visable = CheckVisability();

        // Update checks every frame, but wasActive makes Show run only once per showing.
        if (!wasActive && visable && isActiveAndEnabled)
        {
           Show();
        }
    }

    /// <summary>
    /// Reads the world-space x of the rect's left and right edges and stores them in xMin and xMax.
    /// It returns true when either edge lies strictly inside the bounds. With bounds 0..100, edges
    /// -20..30 count as visible, but edges -50..150 do not, because neither edge is inside.
    /// </summary>
    private bool CheckVisability()
    {
        if (bounds == null)
            return false;

        var rect = MyRect.rect;

        var xmin = MyRect.TransformPoint(rect.xMin, 0, 0).x;
        var xmax = MyRect.TransformPoint(rect.xMax, 0, 0).x;
        xMin = xmin;
        xMax = xmax;
        var bxmin = bounds.xMin;
        var bxmax = bounds.xMax;

        if (xmin > bxmin && xmin < bxmax)
            return true;

        if (xmax > bxmin && xmax < bxmax)
            return true;

        return false;
    }

    public override void ImageLoaded(Texture2D texture)
    {
        base.ImageLoaded(texture);
        // Setting wasActive after the load keeps Update from calling Show again.
        wasActive = true;
    }
}
