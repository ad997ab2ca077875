/*
 * Maps cached files to paths in a cache directory under the app's persistent data folder; the
 * directory is created when the class is first used. Each file is named by Util.CalcMD5 of its URL
 * and revision, plus the URL's extension.
 */
using System;
using System.IO;
using UnityEngine;

public class FileSystem
{
    static string CacheDir;

    static FileSystem()
    {
        CacheDir = "cache";
        Directory.CreateDirectory(GetLocalName(string.Empty));
    }

    public static string GetLocalName(string path)
    {
        // One leading slash is dropped so the path joins the cache directory without a double
        // separator.
        if (path.StartsWith("/"))
        {
            path = path.Remove(0, 1);
        }

        var cacheDir = string.Format("{0}/{1}", Application.persistentDataPath, CacheDir);
        
        //CACHE/folder/image.png
        return string.Format("{0}/{1}", cacheDir, path);    

    }

    //Removes all old revisions of 'url' file
    public static bool RemoveOldVersions(string url, ulong revision)
    {
        if (revision <= 0)
            return false;

        // Counts down from revision - 1 to 0, so revision 3 deletes revisions 2, 1 and 0.
        // File.Delete does not throw for a missing file.
        for (ulong i = revision; i-- > 0; )
        {
            var file = GetFileName(url, i);

            try
            {
                File.Delete(GetLocalName(file));
            }
            catch (System.Exception e)
            {
                Debug.LogErrorFormat("Unable to remove cache file {0} rev {1} because {2}", file, i, e);
            }
        }
        return true; 
    }

    public static string GetFileName(string url, ulong revision = 0)
    {
        var ext = GetExtension(url);

        //File name is MD5(url*revision=REVISION)
        return Util.CalcMD5(url + "*revision=" + revision) + ext;
    }

    public static string GetExtension(string pathUrl)
    {

        if (String.IsNullOrEmpty(pathUrl))
            return string.Empty;

        if (pathUrl.StartsWith("http"))
        {
            var uri = new Uri(pathUrl);

            var trueName = uri.PathAndQuery;

            // Query characters become dashes, so a path and query of /a.png?v=2 becomes
            // /a.png-v-2, and its extension is .png-v-2.
            trueName = trueName.Replace('?', '-');
            trueName = trueName.Replace('&', '-');
            trueName = trueName.Replace('=', '-');

            if (trueName.EndsWith("."))
                return "bundle";

            return Path.GetExtension(trueName);
        }

        return Path.GetExtension(pathUrl);

    }
}
