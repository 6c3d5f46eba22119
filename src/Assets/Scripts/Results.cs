/*
 * Holds run statistics and a sorted high-score table for one device, level and speed combination,
 * stored as one result element in results.xml. Load reads the matching element, or resets
 * everything when it is absent or unreadable. A run is bracketed by StartMeasurements and
 * StopMeasurements. In between, AddMeasurement counts per quadrant how often the actor stayed near
 * the target, and GetMeasurement exposes those hit ratios. StopMeasurements updates the run count,
 * average, best and last time, ranks the new time and saves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

public sealed class Results
{
    /// <summary>
    /// Keyed by play time in ascending order, so index 0 is the fastest. A second run with exactly
    /// the same time overwrites the first entry under that key.
    /// </summary>
    private readonly SortedList<float, Highscore> m_highscoreList = new SortedList<float, Highscore>();

    public uint numberOfRuns { get; private set; }
    public float bestTime { get; private set; }
    public float averageTime { get; private set; }
    public float lastTime { get; private set; }
    public int lastRank { get; private set; }

    public IList<Highscore> highscoreList => m_highscoreList.Values;

    internal void Load(LANTELINDevice device, int level, float speedFactor)
    {
        var xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;

        try
        {
            xmlDoc.Load(Application.persistentDataPath + "/results.xml");
            // Speed is matched with one decimal in invariant culture (1 gives "1.0") and compared
            // as a number in the XPath. deviceId and level are compared as quoted strings.
            var speed = FloatToString(speedFactor, 1);
            // With no device, results are stored under id 0.
            var devId = device?.deviceId ?? 0;
            var resultXml = xmlDoc.SelectSingleNode($"results/result[@deviceId='{devId}' and @level='{level}' and @speed={speed}]");

            if (resultXml == null)
                throw new Exception("node not found");

            numberOfRuns = (uint)resultXml.GetIntValue("numberOfRuns");
            bestTime = resultXml.GetFloatValue("bestTime");
            averageTime = resultXml.GetFloatValue("averageTime");
            lastTime = resultXml.GetFloatValue("lastTime");

            m_highscoreList.Clear();

            XmlNodeList xmlScores = resultXml.SelectNodes("highscore/score");

            foreach (XmlNode xmlScore in xmlScores)
            {
                var playTime = xmlScore.GetFloatValue(".playTime");
                var score = new Highscore();

                score.player = xmlScore.GetValue(".player");
                score.date = xmlScore.GetDateTimeValue(".date");
                score.playTime = playTime;
                m_highscoreList[playTime] = score;
            }

            // Keeps at most 101 entries by dropping the slowest times.
            while (m_highscoreList.Count > 101)
                m_highscoreList.RemoveAt(m_highscoreList.Count - 1);
        }
        catch
        {
            // Level 0 with speed 0 fails the save condition in ClearMeasurements, so a failed load
            // resets the values without writing the file.
            ClearMeasurements(device, 0, 0);
        }
    }

    #region Measurement

    /// <summary>
    /// Returns 0 for an index outside the array and for a slot that StartMeasurements has not
    /// filled yet.
    /// </summary>
    public float GetMeasurement(Quadrant quadrant, bool staticResult)
    {
        var results = staticResult ? m_staticResults : m_dynamicResults;
        int index = (int)quadrant;

        if (index < 0 || index >= results.Length || results[index] == null)
            return 0;

        return results[index].value;
    }

    #endregion

    internal void StartMeasurements()
    {
        // Creates fresh counters for all four quadrants. A non-negative start time then enables
        // AddMeasurement and StopMeasurements.
        for (int i = 0; i < 4; ++i)                     // must be constant!!!
        {
            m_staticResults[i] = new QuadrantResult();
            m_dynamicResults[i] = new QuadrantResult();
        }

        m_startT = Time.time;
    }

    /// <summary>
    /// -1 marks that no measurement is running.
    /// </summary>
    private float m_startT = -1;
    private QuadrantResult[] m_staticResults = new QuadrantResult[4];
    private QuadrantResult[] m_dynamicResults = new QuadrantResult[4];

    /// <summary>
    /// Distances are compared squared against the squared epsilons from Settings, avoiding a square
    /// root.
    /// </summary>
    internal void AddMeasurement(Vector2 target, Vector2 actor)
    {
        if (m_startT < 0)
            return; // measurements not running

        var rsqrt = (target - actor).sqrMagnitude;

        int quadrOfTarget = (int)target.GetQuadrant();

        if (quadrOfTarget < 0)                          // target is in center  => measure static skill
        {
            int quadrOfActor = (int)actor.GetQuadrant(); // index <= 3 is guaranteed

            var isOkay = rsqrt < Settings.staticEpsilon2;

            // Suppose the actor is in quadrant 2 and off target: quadrants 0, 1 and 3 get a
            // correct tick and quadrant 2 gets a wrong one. Only an on-target actor scores
            // everywhere.
            for (int i = 0; i < 4; ++i)
                m_staticResults[i].AddTick(i != quadrOfActor || isOkay);        // for each quadrant we wait until we see a correct actor position

            return;
        }

        // A target outside the centre ticks only its own quadrant, counting as correct when the
        // actor is within the dynamic epsilon.
        var isInSight = rsqrt < Settings.dynamicEpsilon2;
        m_dynamicResults[quadrOfTarget].AddTick(isInSight);                     // quadrOfTarget <= 3 is guaranteed
    }

    /// <summary>
    /// Ignored when no run is running. Otherwise it also clears the start time, so a second call
    /// does nothing.
    /// </summary>
    internal void StopMeasurements(LANTELINDevice device, int level, string player, float speedFactor)
    {
        if (m_startT < 0)
            return; // measurements not running => ignore

        lastTime = Time.time - m_startT;
        m_startT = -1;

        ++numberOfRuns;
        // Running mean: an average of 10 with a third run of 13 becomes 10 + (13 - 10) / 3 = 11.
        averageTime += (lastTime - averageTime) / numberOfRuns;

        // A best time of 0 means no run has been recorded yet.
        if (bestTime == 0 || bestTime > lastTime)
            bestTime = lastTime;

        while (m_highscoreList.Count > 101)
            m_highscoreList.RemoveAt(m_highscoreList.Count - 1);

        var score = new Highscore();

        score.player = player;
        score.date = DateTime.Now;
        score.playTime = lastTime;

        m_highscoreList[lastTime] = score;
        // Rank is the 1-based position among ascending times, so two faster stored times give rank
        // 3.
        lastRank = m_highscoreList.IndexOfKey(lastTime) + 1;

        Save(device, level, speedFactor);
    }

    /// <summary>
    /// Resets everything in memory. It writes the file only for level &gt;= 0 and positive speed.
    /// </summary>
    internal void ClearMeasurements(LANTELINDevice device, int level, float speedFactor)
    {
        m_highscoreList.Clear();

        numberOfRuns = 0;
        bestTime = 0;
        averageTime = 0;
        lastTime = 0;
        lastRank = 0;

        if (level >= 0 && speedFactor > 0)
            Save(device, level, speedFactor);
    }

    public class Highscore { public string player; public DateTime date; public float playTime; }

    private class QuadrantResult
    {
        private long m_ticks = 0;
        private long m_correctTicks = 0;

        /// <summary>
        /// Share of correct ticks, for example 30 of 40 gives 0.75, and 0 before any tick.
        /// </summary>
        internal float value => m_ticks > 0 ? m_correctTicks / (float)m_ticks : 0;
        internal void AddTick(bool isOk) { ++m_ticks; if (isOk) ++m_correctTicks; }
    }

    /// <summary>
    /// Loads the existing file, falling back to an empty document on failure, and adds a version 1
    /// results root if none exists. It then finds or creates the result element keyed by device,
    /// level and speed.
    /// </summary>
    private void Save(LANTELINDevice device, int level, float speedFactor)
    {
        var xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;

        try
        {
            System.IO.Directory.CreateDirectory(Application.persistentDataPath);

            try
            {
                xmlDoc.Load(Application.persistentDataPath + "/results.xml");
            }
            catch { }

            var resultsXml = xmlDoc.SelectSingleNode("results");

            if (resultsXml == null)
            {
                resultsXml = xmlDoc.CreateElement("results");

                var attry = xmlDoc.CreateAttribute("version");
                attry.Value = "1";
                resultsXml.Attributes.Append(attry);

                xmlDoc.AppendChild(resultsXml);
            }

            var speedStr = FloatToString(speedFactor, 1);
            var deviceId = device != null ? device.deviceId : 0;

            var resultXml = resultsXml.SelectSingleNode($"result[@deviceId='{deviceId}' and @level='{level}' and @speed={speedStr}]");

            if (resultXml == null)
            {
                resultXml = xmlDoc.CreateElement("result");

                var attr = xmlDoc.CreateAttribute("deviceId");
                attr.Value = deviceId.ToString();
                resultXml.Attributes.Append(attr);

                attr = xmlDoc.CreateAttribute("level");
                attr.Value = level.ToString();
                resultXml.Attributes.Append(attr);

                attr = xmlDoc.CreateAttribute("speed");
                attr.Value = speedStr;
                resultXml.Attributes.Append(attr);

                resultsXml.AppendChild(resultXml);
            }

            // Setting InnerXml replaces all children, including the old highscore element, before
            // the new table is appended.
            resultXml.InnerXml = $"<numberOfRuns>{numberOfRuns}</numberOfRuns>" +
                $"<bestTime>{FloatToString(bestTime, 4)}</bestTime>" +
                $"<averageTime>{FloatToString(averageTime, 4)}</averageTime>" +
                $"<lastTime>{FloatToString(lastTime, 4)}</lastTime>";

            var highscoreXml = xmlDoc.CreateElement("highscore");

            for (int i = 0; i < highscoreList.Count; ++i)
            {
                var score = highscoreList[i];
                XmlNode scoreXml = xmlDoc.CreateElement("score");

                var attr = xmlDoc.CreateAttribute("player");
                attr.Value = score.player;
                scoreXml.Attributes.Append(attr);

                attr = xmlDoc.CreateAttribute("date");
                // The round-trip "O" format keeps the full date and time, so loading can restore
                // it.
                attr.Value = score.date.ToString("O", CultureInfo.InvariantCulture);
                scoreXml.Attributes.Append(attr);

                attr = xmlDoc.CreateAttribute("playTime");
                attr.Value = FloatToString(score.playTime, 4);
                scoreXml.Attributes.Append(attr);

                highscoreXml.AppendChild(scoreXml);
            }

            resultXml.AppendChild(highscoreXml);

            var path = Application.persistentDataPath + "/results.xml";
            xmlDoc.Save(path);
            Debug.Log("results saved to " + path);
        }
        catch (Exception ex)
        {
            Debug.LogError("failed to save result: " + ex.Message);
        }
    }

    /// <summary>
    /// Invariant culture keeps a '.' decimal separator on every locale; with 4 decimals, 12.34567
    /// becomes "12.3457".
    /// </summary>
    private static string FloatToString(float value, int decimals) => string.Format(CultureInfo.InvariantCulture, "{0:F" + decimals + "}", value);
}
