/*
 * Holds an apiDisk reference and, on Start, gets the public fields of the apiDisk type through
 * reflection and iterates over them.
 */
using UnityEngine;
using System.Reflection;

public class InspectorTarget : MonoBehaviour
{
    public apiDisk target;
    // Use this for initialization
    void Start()
    {
        System.Type type = typeof(apiDisk);
        FieldInfo[] fields = type.GetFields();
        foreach (FieldInfo field in fields)
        {
        }
    }
}
