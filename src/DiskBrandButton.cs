/*
 * A MenuButton for a disk brand; it adds no members.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiskBrandButton : MenuButton
{
}
