/*
 * Splash image that stays fully opaque for 2.5 seconds, then loses 0.01 alpha per frame and
 * destroys its GameObject once transparent, so the fade lasts about 100 frames whatever the frame
 * rate.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartLogoImage : MonoBehaviour {

    private Image image;

    private float timer = 2.5f;

    void Awake()
    {
        image = GetComponent<Image>();
    }

    void Start()
    {
        var col = image.color;
        col.a = 1;
        image.color = col;
    }

    public void MinusAlpha()
    {
        var col = image.color;
        col.a -= 0.01f;
        image.color = col;
    }

    void Update()
    {
        timer -= Time.deltaTime;

        if (timer <= 0)
        {
            MinusAlpha();
        }

        if (image.color.a <= 0)
        {
            Destroy(gameObject);
        }
    }
}
