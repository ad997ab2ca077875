/*
 * A button whose click sends this RawImage's texture, or null when Empty is set, to the painter's
 * SetTexture.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarTexture : RawImage
{
    public bool Empty;

    protected override void Awake()
    {
        GetComponent<Button>().onClick.AddListener(  () =>
        {
            Setup();
        });
    }

    public void Setup()
    {
        RootContainer.RC.carPainter.SetTexture(Empty ? null : texture);
    }
}
