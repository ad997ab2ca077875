/*
 * Shows a scale ratio 1:N, where N is the inverse of SizeObject's x scale: 0.05 gives "1:20" and
 * 0.4 gives "1:2.5".
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderArValue : MonoBehaviour
{
    public Text TextSizeTarget;
    public GameObject SizeObject;

    void Update()
    {
        float value = 1/SizeObject.transform.localScale.x;
        // Above 10 the value is truncated, so 1/0.03 shows "1:33".
        if (value > 10)
        {
            TextSizeTarget.text = "1:" + (int)value;
        }
        else
        {
            TextSizeTarget.text = "1:" + value.ToString("0.0");
        }
    }
}
