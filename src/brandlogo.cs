/*
 * Serializable logo record with id, source, title, width, height and udate.
 */
using System;
using UnityEngine;

[Serializable]
public class brandlogo
{
    public int id;

    public string src;

    public string title;

    public int width;

    public int height;

    public ulong udate;
}
