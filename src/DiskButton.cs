/*
 * A MenuButton for a disk; it adds no members.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiskButton : MenuButton
{
}
