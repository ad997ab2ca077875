/*
 * Serializable record that pairs a disk id with a list of per-part paint entries, each holding a
 * part, an integer color and a paint mode.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Helper class to prepare data.
/// </summary>
[System.Serializable]
public class DiskPaintInfo {
    [System.Serializable]
    public class DiskPaintColors {
        public DiskPart.DiskPartEnum part = DiskPart.DiskPartEnum.Unknown;
        public int color = 255;
        public DiskPaintMode mode = DiskPaintMode.Matte;
    }

    public int diskId;
    /// <summary>
    /// Starts as an empty list rather than null, so entries can be added at once.
    /// </summary>
    public List<DiskPaintColors> paints = new List<DiskPaintColors>();
}
