/*
 * Static helpers with no shared state. They compute MD5 hex strings, build sprites from textures
 * and parse floats across cultures. They also append query arguments, compute world-space rects,
 * pack colours into 32-bit ints, and store objects as JSON in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Util
{
    public static string CalcMD5(byte[] input)
    {
        MD5 md5 = new MD5CryptoServiceProvider();
        byte[] result = md5.ComputeHash(input);
        StringBuilder builder = new StringBuilder();
        // "X2" gives two uppercase hex digits per byte, so the 16-byte hash becomes 32 characters.
        for (int i = 0; i < result.Length; i++) builder.Append(result[i].ToString("X2"));
        return builder.ToString();
    }

    public static string CalcMD5(string input)
    {
        // ASCII encoding replaces any non-ASCII character with '?' before hashing.
        return CalcMD5(Encoding.ASCII.GetBytes(input));
    }

    public static Sprite SpriteFromTexture(Texture2D tex)
    {
        if (tex == null)
        {
            return null;
        }

        var rect = new Rect(0, 0, tex.width, tex.height);
        var pivot = new Vector2(0.5f, 0.5f);
        // Uses a centred pivot, 1 pixel per world unit and a full-rect mesh.
        return Sprite.Create(tex, rect, pivot, 1f, 0, SpriteMeshType.FullRect);
    }

    public static bool ParseFloat(string val, out float parsed)
    {
        // The text is tried with the current culture, then en-US, then the invariant culture. The
        // first one that accepts it sets parsed.
        if (!float.TryParse(val, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out parsed) &&
            !float.TryParse(val, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.GetCultureInfo("en-US"), out parsed) &&
            !float.TryParse(val, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out parsed))
        {
            return false;
        }

        return true;
    }

    public static string PutUriArgs(string url, Dictionary<string, string> args)
    {
        if (args == null)
            return url;

        // Keys and values are appended without escaping. For example, "a?x=1" with y=2 and z=3
        // becomes "a?x=1&y=2&z=3"; the countdown in i leaves out the trailing '&'. An empty
        // dictionary still appends the delimiter, so "a" becomes "a?".
        char delim = url.Contains('?') ? '&' : '?';
        url += delim;
        int i = args.Count - 1;

        foreach (var kvp in args)
        {
            url += kvp.Key + '=' + kvp.Value;
            if (i > 0)
                url += '&';
            --i;
        }

        return url;
    }


    public static Rect WorldRect(RectTransform rectTransform)
    {
        if (rectTransform == null)
        {
            return new UnityEngine.Rect();
        }

        var corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        return RectFromCorners(corners);
    }

    public static Rect RectFromCorners(Vector3[] corners)
    {
        if (corners.Length != 4)
        {
            return new Rect();
        }

        // GetWorldCorners orders the corners bottom-left, top-left, top-right, bottom-right, so
        // corners 0 and 2 span the rect.
        return new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
    }

    public static int ColorToInt(Color c)
    {
        // Each channel is clamped, multiplied by 255 and floored, so 0.5 becomes 127. Red goes in
        // the high byte, which makes opaque red 0xFF0000FF, a negative int.
        int r = (Mathf.FloorToInt(Mathf.Clamp01(c.r) * 255.0f) & 0xFF);
        int g = (Mathf.FloorToInt(Mathf.Clamp01(c.g) * 255.0f) & 0xFF);
        int b = (Mathf.FloorToInt(Mathf.Clamp01(c.b) * 255.0f) & 0xFF);
        int a = (Mathf.FloorToInt(Mathf.Clamp01(c.a) * 255.0f) & 0xFF);

        return (r << 24) + (g << 16) + (b << 8) + a;
    }

    public static Color ColorFromInt(int rgba)
    {
        var c = new Color();
        // unpack
        int a = (rgba & 0xFF);
        rgba >>= 8;
        int b = (rgba & 0xFF);
        rgba >>= 8;
        int g = (rgba & 0xFF);
        rgba >>= 8;
        int r = (rgba & 0xFF);

        c.a = Mathf.Clamp01(a / 255.0f);
        c.r = Mathf.Clamp01(r / 255.0f);
        c.g = Mathf.Clamp01(g / 255.0f);
        c.b = Mathf.Clamp01(b / 255.0f);

        return c;
    }

    // Проверить и сохранить в prefs
    public static T GetFromPrefs<T>(string name) where T : class
    {
        // Returns null when the key was never saved, instead of parsing an empty string.
        if (!PlayerPrefs.HasKey(name))
            return null;
        return JsonUtility.FromJson<T>(PlayerPrefs.GetString(name));
    }

    public static void SaveToPrefs<T>(string name, T obj)
    {
        var save = JsonUtility.ToJson(obj);
        PlayerPrefs.SetString(name, save);
    }
}
