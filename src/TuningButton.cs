using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A MenuButton for a tuning item; it adds no members.
/// </summary>
public class TuningButton : MenuButton
{
}
