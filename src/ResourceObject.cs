/*
 * Pairs a remote URL with a revision number and keeps a local file copy of its data plus a
 * ".cache" side file holding that revision; CacheValid compares the two to decide whether the copy
 * can be reused. The local path comes from the URL through FileSystem, and on WebGL each write is
 * followed by a file-system sync.
 */
using System;
using System.Globalization;
using UnityEngine;

public class ResourceObject
{
    public string url;
    public ulong revision;

    public ResourceObject(string url, ulong revision)
    {
        this.url = url;
        this.revision = revision;
    }

    /// <summary>
    /// The text is tried as an unsigned integer, then as a date turned into UTC file time, and
    /// falls back to 0; "42" gives 42.
    /// </summary>
    public ResourceObject(string url, string revision)
    {
        this.url = url;
        this.revision = 0;
        try
        {
            this.revision = ulong.Parse(revision, CultureInfo.InvariantCulture);
        }
        catch (Exception)
        {
            try
            {
                this.revision = ((ulong)DateTime.Parse(revision).ToFileTimeUtc());
            }
            catch (Exception)
            {
                this.revision = 0;
            }
        }
    }

    public static void SaveToCache(ResourceObject resource, byte[] data)
    {
        resource.SaveToCache(data);
    }

    public string GetLocalPath()
    {
        string u = url;
        // A single trailing dot is dropped before the file name is built.
        if (u.EndsWith("."))
        {
            u = u.Remove(url.Length - 1, 1);
            Debug.LogFormat("Removed dot {0}", u);
        }
        var localPath = FileSystem.GetLocalName(FileSystem.GetFileName(u, 1ul));
        localPath = "file://" + localPath;
        return localPath;
    }

    public bool CacheValid()
    {
        string path = GetLocalPath();
        path = path.Replace("file://", string.Empty);
        path = path + ".cache";
        try
        {
            if (System.IO.File.Exists(path))
            {
                string date = System.IO.File.ReadAllText(path);
                // Any read or parse error is logged and treated as an invalid cache.
                if (this.revision == Convert.ToUInt64(date))
                {
                    return true;
                }
                else
                {
                    Debug.LogWarningFormat("Cache versions are different {0} vs {1}", this.revision, Convert.ToUInt64(date));
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogErrorFormat("Error while checking cache {0}", ex);
        }
        return false;
    }

    public void SaveToCache(byte[] data)
    {
        if (data == null)
            return;
        string path = GetLocalPath();
        path = path.Replace("file://", string.Empty);
        System.IO.File.WriteAllBytes(path, data);
        // The revision is written after the data, so if writing the data throws the side file is
        // left unchanged.
        System.IO.File.WriteAllText(path + ".cache", this.revision.ToString());
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            Application.ExternalEval("FS.syncfs(false, function (err) {})");
        }
    }

    public override string ToString()
    {
        return string.Format("[ResourceObject] Url: {0}, Version: {1}", this.url, this.revision);
    }
}
