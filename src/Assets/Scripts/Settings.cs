/*
 * Reads game tuning values from the "settings" text resource once, in the static constructor:
 * debug flag, start parameters and level count, then per-level values through UpdateLevel.
 * UpdateLevel merges the parameters element without a level attribute with the one for the
 * requested level, and values in the level element override the common ones. Errors are only
 * logged; values not yet read keep their previous contents.
 */
using System;
using System.Xml;
using UnityEngine;

public static class Settings
{
    public static int numberOfLevels { get; private set; }

    public static int startMoveCount { get; private set; }
    public static float startCenterTime { get; private set; }
    public static float startEpsilon2 { get; private set; }

    public static float skillOk { get; private set; }
    public static float skillGood { get; private set; }

    public static float staticEpsilon2 { get; private set; }
    public static float dynamicEpsilon2 { get; private set; }
    
    public static int cameraFrameLag { get; private set; }
    public static float cameraNear { get; private set; }
    
    public static float speedScale { get; private set; }
    public static float speedDamping { get; private set; }

    public static float sensorScale { get; private set; }

    public static bool showDebugPanel { get; private set; }

    static Settings()
    {
        Debug.Log("loading settings.xml");
        var xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;

        try
        {
            xmlDoc.LoadXml(XmlString);
            // The mere presence of the element turns the debug panel on.
            showDebugPanel = xmlDoc.SelectSingleNode("//settings/showDebugPanel") != null;
            m_xml = xmlDoc.SelectSingleNode("//settings/game");

            if (m_xml == null)
                throw new Exception("<game> not found!");

            numberOfLevels = 0;

            // Only entries with a level attribute count as levels; the common entry without one is
            // not counted.
            foreach (XmlNode node in m_xml.SelectNodes("levels/parameters"))     // count parameters with level attribute
            {
                if (node.Attributes["level"] != null)
                    ++numberOfLevels;
            }

            startMoveCount = m_xml.GetIntValue("start.sensorMoveCount");
            startCenterTime = m_xml.GetIntValue("start.centerTime");

            var epsilon = m_xml.GetFloatValue("start.epsilon");
            // Stored squared so callers can compare against sqrMagnitude.
            startEpsilon2 = epsilon * epsilon;

            // Must run after m_xml is assigned, because UpdateLevel returns early without it.
            UpdateLevel(GameEngine.Instance.level);     // trigger update
        }
        catch (Exception ex)
        {
            Debug.LogError("failed to read settings.xml: " + ex.Message);
        }
    }

    public static string XmlString => (Resources.Load("settings") as TextAsset).text;

    /// <summary>
    /// Starts at -1, so the first call always loads.
    /// </summary>
    private static int _level = -1;

    private static readonly XmlNode m_xml;

    public static void UpdateLevel(int level)
    {
        if (_level == level || m_xml == null)
            return;

        // Recorded before the lookup, so a level that failed to load is not retried until a
        // different level is requested.
        _level = level;

        XmlNode commonXml = null;
        XmlNode levelXml = null;

        // The common value is the default, and the level element may override it: common
        // speed.scale 1 with 1.5 on the level gives 1.5.
        int getInt(string xpath)
        {
            var v = commonXml.GetIntValue(xpath);
            return levelXml.TryGetIntValue(xpath, v);
        }

        float getFloat(string xpath)
        {
            var v = commonXml.GetFloatValue(xpath);
            return levelXml.TryGetFloatValue(xpath, v);
        }

        foreach (XmlNode levelsXml in m_xml.SelectNodes("levels/parameters"))
        {
            // A missing level attribute reads as -1 and marks the common entry; if several exist,
            // the last one wins.
            var l = levelsXml.TryGetIntValue(".level", -1);

            if (l == -1)
                commonXml = levelsXml; // no level attribute => common settings
            else if (l == level)
                levelXml = levelsXml;
        }

        try
        {
            if (commonXml == null)
                throw new Exception("empty <parameters> not found!");

            if (levelXml == null)
                throw new Exception($"<parameters level=\"{level}\"> not found!");

            skillOk = getFloat("skill.ok");
            skillGood = getFloat("skill.good");

            var staticDif = getFloat("epsilon.static");
            staticEpsilon2 = staticDif * staticDif;

            var dynamicDif = getFloat("epsilon.dynamic");
            dynamicEpsilon2 = dynamicDif * dynamicDif;

            cameraFrameLag = getInt("camera.frameLag");
            cameraNear = getFloat("camera.nearPosition");

            speedScale = getFloat("speed.scale");
            speedDamping = getFloat("speed.damping");

            sensorScale = getFloat("sensorScale");
        }
        catch (Exception ex)
        {
            Debug.LogError("failed to read settings.xml: " + ex.Message);
        }
    }
}
