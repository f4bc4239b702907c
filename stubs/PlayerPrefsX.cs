// Stand-in for PlayerPrefsX (the PlayerPrefs extension script): plain; a colour is kept in PlayerPrefs as one string of its four components.
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class PlayerPrefsX
{
    public static void SetColor(string key, Color color)
    {
        float[] components = { color.r, color.g, color.b, color.a };
        PlayerPrefs.SetString(key, string.Join(";", components.Select(c => c.ToString("R", CultureInfo.InvariantCulture))));
    }

    public static Color GetColor(string key)
    {
        string stored = PlayerPrefs.GetString(key);
        if (string.IsNullOrEmpty(stored))
        {
            return Color.clear;
        }
        float[] c = stored.Split(';').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        return new Color(c[0], c[1], c[2], c[3]);
    }
}
