/*
 * Lets JsonUtility, which cannot read or write a bare top-level array, handle arrays by wrapping
 * them in an object whose single field is items.
 */
using UnityEngine;

public static class JsonHelper
{
    /// <summary>
    /// Expects the wrapped form, an object holding an items array, not a top-level array.
    /// </summary>
    public static T[] FromJson<T>(string jsonArray)
    {
        return FromJsonWrapped<T>(jsonArray);
    }

    public static T[] FromJsonWrapped<T>(string jsonObject)
    {
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(jsonObject);
        return wrapper.items;
    }

    public static string ToJson<T>(T[] array)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.items = array;
        return JsonUtility.ToJson(wrapper);
    }

    public static string ToJson<T>(T[] array, bool prettyPrint)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.items = array;
        return JsonUtility.ToJson(wrapper, prettyPrint);
    }

    /// <summary>
    /// Serializable so that JsonUtility can map the items field.
    /// </summary>
    [System.Serializable]
    private class Wrapper<T>
    {
        public T[] items;
    }
}
