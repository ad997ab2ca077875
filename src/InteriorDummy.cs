/*
 * Holds one public InteriorObject reference and has no behaviour of its own.
 */
using UnityEngine;

public class InteriorDummy : MonoBehaviour
{
    public InteriorObject dummyInterior;

    public InteriorDummy()
    {
    }
}
