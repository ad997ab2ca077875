/*
 * Moves this UI element vertically by replacing only the y of its anchored position.
 */
using UnityEngine;

public class PositionSetter : MonoBehaviour
{
    public void SetPositionY(float y)
    {
        var rectTransform = GetComponent<RectTransform>();
        var position = rectTransform.anchoredPosition;
        position.y = y;
        rectTransform.anchoredPosition = position;
    }
}
