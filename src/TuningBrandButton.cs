using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A MenuButton for a tuning brand; it adds no members.
/// </summary>
public class TuningBrandButton : MenuButton
{
}
