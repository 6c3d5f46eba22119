/*
 * Supplies extension helpers used across the game: a test for which engine states show the 3D
 * scene, a mapping from a 2D input vector to one of four direction quadrants, and XML readers
 * built on one path-and-attribute lookup. GetValue does the lookup and throws when a node or
 * attribute is missing. The Get* readers parse its text and throw on a bad format, while the
 * TryGet* readers catch every exception and return the caller's default. The last helpers forward
 * to the localization and vendor color lookups.
 */
using System;
using System.Globalization;
using System.Xml;
using UnityEngine;

public static class Extensions
{
    /// <summary>
    /// True for LoadGame, IdlePlay, GameStart and GamePlay; GameScene uses this to decide whether
    /// its 3D scene is visible.
    /// </summary>
    public static bool Is3DState(this GameEngine.State state)
    {
        return (state == GameEngine.State.LoadGame || state == GameEngine.State.IdlePlay || state == GameEngine.State.GameStart || state == GameEngine.State.GamePlay);
    }
    public static Quadrant GetQuadrant(this Vector2 v)
    {
        float x = v.x, y = v.y;

        // A dead zone of ±0.01 on both axes yields None; if only one axis is inside it, the vector
        // still gets a quadrant below.
        if (x > -0.01 && x < 0.01)
        {
            if (y > -0.01 && y < 0.01)
                return Quadrant.None;
        }

        // The plane is split along the diagonals, so the axis with the larger magnitude wins:
        // (-0.5, -0.2) gives Left and (0.3, -0.8) gives Bottom. Exactly diagonal vectors fall to
        // the else branches, so (0.5, 0.5) is Right and (-0.5, -0.5) is Bottom.
        if (x < 0)
        {
            if (y < 0)
            {
                if (x < y)
                    return Quadrant.Left;
                else
                    return Quadrant.Bottom;
            }
            else
            {
                if (x < -y)
                    return Quadrant.Left;
                else
                    return Quadrant.Top;
            }
        }
        else
        {
            if (y < 0)
            {
                if (x < -y)
                    return Quadrant.Bottom;
                else
                    return Quadrant.Right;
            }
            else
            {
                if (x < y)
                    return Quadrant.Top;
                else
                    return Quadrant.Right;
            }
        }
    }
    private static readonly char[] ATTR_SEP = { '.' };
    /// <summary>
    /// An xpath such as "item/entry.id" splits at its first '.' into the element path "item/entry"
    /// and the attribute "id", so the element part can't contain a dot. ".id" reads the attribute
    /// from xml itself, and a path without a dot returns the selected node's InnerText. A null
    /// xpath returns xml's own InnerText.
    /// </summary>
    public static string GetValue(this XmlNode xml, string xpath = null)
    {
        if (xpath != null)
        {
            var xp = xpath.Split(ATTR_SEP, 2);
            string path = xpath;
            string attr = null;
            if (xp.Length == 2)
            {
                path = xp[0];
                attr = xp[1];
            }
            XmlNode node = path.Length > 0 ? xml.SelectSingleNode(path) : xml;
            if (node == null)
                throw new Exception("node " + path + " not found!");
            if (attr != null)
            {
                XmlAttribute a = node.Attributes[attr];
                if (a == null)
                    throw new Exception("attribute " + xpath + " not found!");
                return a.Value;
            }
            return node.InnerText;
        }
        return xml.InnerText;
    }
    public static string TryGetStrValue(this XmlNode xml, string xpath = null, string defaultValue = "")
    {
        try
        {
            return xml.GetValue(xpath);
        }
        catch { }
        return defaultValue;
    }
    /// <summary>
    /// Parses with the current culture, unlike the float and date readers, and also returns the
    /// default when the text isn't an integer.
    /// </summary>
    public static int TryGetIntValue(this XmlNode xml, string xpath = null, int defaultValue = 0)
    {
        try
        {
            int value;
            if (int.TryParse(xml.GetValue(xpath), out value)) 
                return value;
        }
        catch { }
        return defaultValue;
    }
    public static float TryGetFloatValue(this XmlNode xml, string xpath = null, float defaultValue = 0f)
    {
        try
        {
            float value;
            // The invariant culture makes "1.5" read the same on every system locale.
            if (float.TryParse(xml.GetValue(xpath), NumberStyles.Float, CultureInfo.InvariantCulture, out value)) 
                return value;
        }
        catch { }
        return defaultValue;
    }
    public static int GetIntValue(this XmlNode xml, string xpath = null)
    {
        int value;
        // With a null xpath the exception message carries no path, only " is not an integer!".
        if (!int.TryParse(xml.GetValue(xpath), out value))
            throw new Exception(xpath + " is not an integer!");
        return value;
    }
    public static float GetFloatValue(this XmlNode xml, string xpath = null)
    {
        float value;
        if (!float.TryParse(xml.GetValue(xpath), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            throw new Exception(xpath + " is not a float value!");
        return value;
    }
    public static DateTime GetDateTimeValue(this XmlNode xml, string xpath = null)
    {
        DateTime value;
        if (!DateTime.TryParse(xml.GetValue(xpath), CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
            throw new Exception(xpath + " is not a date-time value!");
        return value;
    }
    public static string Localize(this string key)
    {
        return SmartLocalization.LanguageManager.Instance.GetTextValue(key);
    }
    public static Color ToColor(this VendorColor.VColor color)
    {
        return VendorColor.Get(color);
    }
    public static Color ToColor(this VendorColor.VColor color, uint vendor)
    {
        return VendorColor.Get(vendor, color);
    }
}
