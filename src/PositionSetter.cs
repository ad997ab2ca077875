using UnityEngine;

/// <summary>
/// Moves a UI element vertically, keeping its x anchored position.
/// </summary>
public class PositionSetter : MonoBehaviour
{
    public void SetPositionY(float y)
    {
        var r = GetComponent<RectTransform>();
        var p = r.anchoredPosition;
        p.y = y;
        r.anchoredPosition = p;
    }
}
