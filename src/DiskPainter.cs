using System.Collections.Generic;
using UnityEngine.EventSystems;
using Pelvavik.TouchInput;
using UnityEngine;

/// <summary>
/// Disk painter is the controller for disk paintability. Based on disk parts, it also colors bolts and extra colors. This class also holds another important 
/// part of data. It holds the paints for API Calls, but excludes bolts and extras as they are not included in API documentation for the sake of simple 
/// user interface.
/// </summary>
public class DiskPainter : MonoBehaviour {
    /// <summary>
    /// Set once a first child is processed, so a painter without children repeats the scan on the
    /// next Init.
    /// </summary>
    private bool init = false;

    public Dictionary<DiskPart.DiskPartEnum, List<DiskPart>> MyParts = new Dictionary<DiskPart.DiskPartEnum, List<DiskPart>>();

    private void Awake() {
        Init();
    }
    public void Init() {
        if(init)
            return;
        MyParts = new Dictionary<DiskPart.DiskPartEnum, List<DiskPart>>();
        // Matches the twelve DiskPartEnum values; a list exists for every key, so lookups by part
        // always succeed.
        int maxCount = (int)DiskPart.DiskPartEnum.Last; //whatever has in enum
        for(int i = 0; i < maxCount; i++)
            this.MyParts[(DiskPart.DiskPartEnum)i] = new List<DiskPart>();
        var children = this.gameObject.GetComponentsInChildren<Transform>();
        foreach(Transform child in children) {
            if(child == this.transform) //ignore if its not child but this
                continue;
            // A DiskPart is added to every descendant; children named without a known part keep
            // the component but are left out of MyParts.
            var dpart = child.gameObject.AddComponent<DiskPart>();
            dpart.Init();
            init = true;
            if(dpart.Part == DiskPart.DiskPartEnum.Unknown) //how could it be? (valid certain)
                continue;
            dpart.SetMode(DiskPaintMode.Unknown); //init PAINT MODE
            MyParts[dpart.Part].Add(dpart);
        }
    }
    /// <summary>
    /// Paints a certain part with a certain color (ofc, the paint mode is selected at that time will be connected)
    /// </summary>
    /// <param name="partName">Part name.</param>
    /// <param name="c">C.</param>
    public void PaintPart(DiskPart.DiskPartEnum partName, Color c) {
        List<DiskPart> partList = null;
        if(!MyParts.TryGetValue(partName, out partList))
            return;
        if(partList.Count <= 0)
            return;
        foreach(DiskPart part in partList) {
            part.SetColor(c);
        }
    }

    public void PaintMode(DiskPart.DiskPartEnum partName, DiskPaintMode newMode) {
        List<DiskPart> partList = null;
        if(!MyParts.TryGetValue(partName, out partList))
            return;
        if(partList.Count <= 0)
            return;
        foreach(DiskPart part in partList) {
			part.SetMode(newMode);
        }
    }

    /// <summary>
    /// Returns one colour per painted part type, read from the first part of each list; empty lists
    /// are skipped.
    /// </summary>
    public Dictionary<DiskPart.DiskPartEnum, Color> GetActualColors() {
        Dictionary<DiskPart.DiskPartEnum, Color> dict = new Dictionary<DiskPart.DiskPartEnum, Color>();
        foreach(KeyValuePair<DiskPart.DiskPartEnum, List<DiskPart>> entry in MyParts) {
            if(entry.Value == null || entry.Key == DiskPart.DiskPartEnum.Unknown)
                continue;
            if(entry.Value.Count <= 0)
                continue;
            dict[entry.Key] = entry.Value[0].GetActualColor();
        }
        return dict;
    }
}
