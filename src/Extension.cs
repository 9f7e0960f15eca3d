// Missing game type, written from its callers: the game's extension methods and small helpers.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Extension
{
    /// Opens the store page of an application, this game's when appId is null.
    public static void OpenAppStorePage(string appId)
    {
        Application.OpenURL("market://details?id=" + (string.IsNullOrEmpty(appId) ? Application.identifier : appId));
    }

    public static byte[] ObjectToByteArray<T>(this T obj)
    {
        return ObjectSerializer.ObjectToByteArray(obj);
    }

    public static object ByteArrayToObject(this byte[] data)
    {
        return ObjectSerializer.ByteArrayToObject(data);
    }

    /// A random item of the list, default(T) when it is empty.
    public static T GetRandomItem<T>(this IList<T> list)
    {
        if (list == null || list.Count == 0)
            return default(T);
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    /// The last item of the list, default(T) when it is empty.
    public static T GetLast<T>(this List<T> list)
    {
        return list == null || list.Count == 0 ? default(T) : list[list.Count - 1];
    }

    /// The number with its thousands separated by spaces: 1 250 000.
    public static string ToSpaceString(this int value)
    {
        return ((long)value).ToSpaceString();
    }

    public static string ToSpaceString(this long value)
    {
        var format = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
        format.NumberGroupSeparator = " ";
        return value.ToString("#,0", format);
    }

    /// An enum value's name.
    public static string ToSpaceString(this Enum value)
    {
        return value.ToString();
    }

    public static Color SetAlpha(this Color color, float alpha)
    {
        return new Color(color.r, color.g, color.b, alpha);
    }

    /// The rectangle the RectTransform covers on screen (a screen-space canvas: world units are pixels).
    public static Rect GetScreenRect(this RectTransform transform)
    {
        Vector3 position = transform.position;
        Vector3 scale = transform.lossyScale;
        Rect rect = transform.rect;
        return new Rect(position.x + rect.x * scale.x, position.y + rect.y * scale.y, rect.width * scale.x, rect.height * scale.y);
    }

    /// Whether the RectTransform shows (even partly) inside the screen area.
    public static bool IsVisible(this RectTransform transform, Rect area)
    {
        Rect rect = transform.GetScreenRect();
        return rect.xMin < area.xMax && rect.xMax > area.xMin && rect.yMin < area.yMax && rect.yMax > area.yMin;
    }

    /// "DD:HH:MM".
    public static string FormatDDHHMM(this TimeSpan span)
    {
        return string.Format("{0:00}:{1:00}:{2:00}", span.Days, span.Hours, span.Minutes);
    }

    /// "HH:MM:SS", hours counted in full.
    public static string FormatHHMMSS(this TimeSpan span)
    {
        return string.Format("{0:00}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
    }
}
