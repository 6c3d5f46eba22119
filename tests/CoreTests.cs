/*
 * Tests the results bookkeeping, level settings, player list, SDK event dispatch and small helpers
 * (quadrants, XML reading, device names, time texts, float packing, transform history).
 * ResultsTests set engine fields directly and advance time with UnityHost.Run instead of scripted
 * commands. PlayerManagerTests run the example program on given players.xml content and read its
 * output. HelperTests need no game, so that class does not derive from GameTest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using Xunit;

public class ResultsTests : GameTest
{
    /// <summary>
    /// The test expects each call, made while the state is GamePlay, to count as one sample of
    /// sensor against target.
    /// </summary>
    static void Measure(Vector2 target, Vector2 sensor)
    {
        engine.SensorData = sensor;
        engine.TargetPos = target;
    }

    /// <summary>
    /// Setting GameEnd after the given seconds of play is what records the run.
    /// </summary>
    static void PlayRun(float seconds)
    {
        engine.state = GameEngine.State.GamePlay;
        UnityHost.Run(seconds);
        engine.state = GameEngine.State.GameEnd;
    }

    [Fact]
    public void MeasuresStaticSkillAtTheCentreAndDynamicSkillPerQuadrantOfTheTarget()
    {
        engine.state = GameEngine.State.GamePlay;
        Measure(Vector2.zero, new Vector2(0.5f, 0));     // off centre towards the right
        Measure(Vector2.zero, Vector2.zero);
        Measure(new Vector2(0, 0.5f), new Vector2(0, 0.5f));    // top: in sight
        Measure(new Vector2(0, 0.5f), new Vector2(0, -0.5f));   // top: lost
        Measure(new Vector2(-0.5f, 0), new Vector2(-0.5f, 0.1f));

        var results = engine.results;
        // The dynamic Top value comes from one sample in sight and one lost, giving 0.5; Bottom
        // has no sample and reads 0, as does None.
        Assert.Equal(0.5f, results.GetMeasurement(Quadrant.Right, true));
        Assert.Equal(1f, results.GetMeasurement(Quadrant.Left, true));
        Assert.Equal(0.5f, results.GetMeasurement(Quadrant.Top, false));
        Assert.Equal(1f, results.GetMeasurement(Quadrant.Left, false));
        Assert.Equal(0f, results.GetMeasurement(Quadrant.Bottom, false));
        Assert.Equal(0f, results.GetMeasurement(Quadrant.None, false));
    }

    [Fact]
    public void RunsGiveBestAverageAndRankAndAreKeptPerDeviceLevelAndSpeed()
    {
        engine.device = new LANTELINDevice("btle", "id", 0, 1, 1);
        PlayRun(2);
        PlayRun(1);
        PlayRun(3);
        var results = engine.results;
        Assert.Equal(3u, results.numberOfRuns);
        // Runs of 2, 1 and 3 seconds give best 1, average (2 + 1 + 3) / 3 = 2, and the last run,
        // the slowest of three, ranks 3; the highscore list is sorted by time.
        Assert.Equal(1f, results.bestTime, 2);
        Assert.Equal(2f, results.averageTime, 2);
        Assert.Equal(3, results.lastRank);
        Assert.Equal(new[] { 1f, 2f, 3f }, new[] { results.highscoreList[0].playTime, results.highscoreList[1].playTime, results.highscoreList[2].playTime }, new FloatComparer());

        // A different speed factor or device id switches to a result set with no runs yet.
        engine.speedFactor = 1.5f;
        Assert.Equal(0u, results.numberOfRuns);
        engine.device = new LANTELINDevice("btle", "id", 0, 2, 1);
        engine.speedFactor = 1f;
        Assert.Equal(0u, results.numberOfRuns);
        // A different vendor and identifier with device id 1 brings back the three runs after the
        // level is changed and restored, so results are kept per device id, level and speed; runs
        // without a player are stored as idle.
        engine.device = new LANTELINDevice("btle", "other", 1, 1, 1);
        engine.level = 2;
        engine.level = 1;
        Assert.Equal(3u, results.numberOfRuns);
        Assert.Equal("idle", results.highscoreList[0].player);
    }

    /// <summary>
    /// All hashes are 0, so Equals with its 0.01 tolerance decides every comparison.
    /// </summary>
    class FloatComparer : IEqualityComparer<float>
    {
        public bool Equals(float a, float b) => Math.Abs(a - b) < 0.01f;
        public int GetHashCode(float f) => 0;
    }
}

public class SettingsTests : GameTest
{
    [Fact]
    public void LevelsTakeTheCommonValuesUnlessTheyHaveTheirOwn()
    {
        // Level 2 overrides skillOk, cameraFrameLag and sensorScale, and switching back to level 1
        // restores its own values.
        Assert.Equal(2, Settings.numberOfLevels);
        Assert.Equal(20, Settings.startMoveCount);
        Assert.Equal(0.01f, Settings.startEpsilon2, 5);
        Settings.UpdateLevel(2);
        Assert.Equal(0.6f, Settings.skillOk);
        Assert.Equal(10, Settings.cameraFrameLag);
        Assert.Equal(3f, Settings.sensorScale);
        Settings.UpdateLevel(1);
        Assert.Equal(0.5f, Settings.skillOk);
        Assert.Equal(2.5f, Settings.sensorScale);
    }
}

public class PlayerManagerTests : GameTest
{
    /// <summary>
    /// Newline-separated commands, read by the example as from standard input, that run a simulated
    /// sensor through to the player choice.
    /// </summary>
    const string SimulatedGameInit = "click toggleSimulate\nclick InitScreen/btnStart\nwait 0.3\nmouse 1850 120\nwait 1.5\nmouse 0 0\nwait 1\n";

    [Fact]
    public void PlayersXmlIsLoadedAtStartWithPlayerOneWhereItHasNone()
    {
        // The first player listed is chosen; an empty list gets a player named Player 1.
        var output = RunExample("<players><player name=\"Ann\" plane=\"1\"/><player name=\"Bo\"/></players>", SimulatedGameInit);
        Assert.Contains("Game Player = Ann", output);
        output = RunExample("<players/>", SimulatedGameInit);
        Assert.Contains("Game Player = Player 1", output);
    }

    [Fact]
    public void UpdatesAreSavedAndDeleteKeepsOnePlayer()
    {
        int count = PlayerManager.players.Count;
        // An index equal to Count appends, an existing index replaces that player, and each update
        // rewrites players.xml.
        PlayerManager.UpdatePlayer(count, "Zed", 1);
        PlayerManager.UpdatePlayer(0, "Yan", 2);
        var saved = File.ReadAllText(Path.Combine(dataPath, "players.xml"));
        Assert.Contains("<player name=\"Yan\" plane=\"2\" />", saved);
        Assert.Contains("<player name=\"Zed\" plane=\"1\" />", saved);
        Assert.Equal(count + 1, PlayerManager.players.Count);

        // The loop makes count + 1 deletions on a list of count + 1, yet one player remains, so
        // the last deletion is refused.
        for (int i = 0; i <= count; i++)
            PlayerManager.DeletePlayer(0);
        Assert.Equal("Zed", Assert.Single(PlayerManager.players).name);
    }
}

public class LibLANTELINTests : GameTest
{
    [Fact]
    public void SdkEventsReachTheirHandlers()
    {
        var seen = new List<string>();
        // Handlers are attached before the commands, so each SDK message must reach exactly its
        // own event.
        LibLANTELIN.SensorFoundEventHandler += d => seen.Add($"found {d.sensorType} {d.vendorId} {d.deviceId} {d.version} {d.identifier}");
        LibLANTELIN.SetValueEventHandler += (p, v) => seen.Add($"set {p} {v} {v.GetType().Name}");
        LibLANTELIN.SensorStateEventHandler += (t, s, m) => seen.Add($"state {t}|{s}|{m}");
        LibLANTELIN.GotoEventHandler += l => seen.Add("goto " + l);

        Run("sdk foundSensor btle:2:3:7:AA:BB:CC",
            "sdk setInt LANTELIN_batteryLevel:42",
            "sdk setFixed LANTELIN_startProgress:50",
            "sdk setString SENSOR_state:btle:ERROR:radio off",
            "sdk setString SENSOR_state:broken",
            "sdk goto START");

        Assert.Equal(new[]
        {
            "found btle 2 3 7 AA:BB:CC",
            "set LANTELIN_batteryLevel 42 Int32",
            "set LANTELIN_startProgress 0.5 Single",
            "state btle|ERROR|radio off",
            "goto START"
        }, seen);
    }
}

public class HelperTests
{
    /// <summary>
    /// The larger of |x| and |y| decides between left/right and top/bottom; ties go to Right for
    /// positive x and to Top or Bottom for negative x, and a vector as short as (0.005, −0.005)
    /// gives None while (0.02, 0) already gives Right.
    /// </summary>
    [Theory]
    [InlineData(0.005f, -0.005f, Quadrant.None)]
    [InlineData(0.5f, 0.5f, Quadrant.Right)]
    [InlineData(-0.5f, 0.5f, Quadrant.Top)]
    [InlineData(-0.5f, -0.5f, Quadrant.Bottom)]
    [InlineData(0.5f, -0.5f, Quadrant.Right)]
    [InlineData(-0.6f, 0.5f, Quadrant.Left)]
    [InlineData(0.02f, 0f, Quadrant.Right)]
    public void QuadrantsSplitAtTheDiagonals(float x, float y, Quadrant expected)
    {
        Assert.Equal(expected, new Vector2(x, y).GetQuadrant());
    }

    [Fact]
    public void XmlValuesReadNodesAndAttributesAndReportWhatIsMissing()
    {
        var xml = new XmlDocument();
        xml.LoadXml("<a n=\"3\" f=\"x\"><b>1.5</b><d>2026-01-02T03:04:05</d></a>");
        var a = xml.DocumentElement;
        // A path starting with a dot names an attribute, other paths a child element; the Try
        // variants return the given default for a missing or unparsable value.
        Assert.Equal(3, a.GetIntValue(".n"));
        Assert.Equal(1.5f, a.GetFloatValue("b"));
        Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), a.GetDateTimeValue("d"));
        Assert.Equal("node c not found!", Assert.Throws<Exception>(() => a.GetValue("c")).Message);
        Assert.Equal("attribute .m not found!", Assert.Throws<Exception>(() => a.GetValue(".m")).Message);
        Assert.Equal(".f is not an integer!", Assert.Throws<Exception>(() => a.GetIntValue(".f")).Message);
        Assert.Equal(7, a.TryGetIntValue(".f", 7));
        Assert.Equal(2f, a.TryGetFloatValue("c", 2f));
        Assert.Equal("-", a.TryGetStrValue(".m", "-"));
    }

    [Fact]
    public void DevicesAreNamedByVendorAndDeviceWithAShortId()
    {
        Assert.Equal("CALROVO Powerball", new LANTELINDevice("btle", "x", 1, 2, 1).deviceName);
        Assert.Equal("DORMELIA Cushion", new LANTELINDevice("btle", "x", 2, 3, 1).deviceName);
        Assert.Equal("CALROVO Balance Board", new LANTELINDevice("btle", "x", 1, 4, 1).deviceName);
        // An unknown vendor 9 is named LANTELIN and device 0 is the Challenge Disc.
        Assert.Equal("LANTELIN Challenge Disc", new LANTELINDevice("btle", "x", 9, 0, 1).deviceName);
        // The short id is the type, a dash and the last five bytes of the identifier in capitals
        // without colons, so ff becomes FF; the internal sensor keeps its plain name.
        Assert.Equal("btle-BBCCDDEEFF", new LANTELINDevice("btle", "00:AA:BB:CC:DD:EE:ff", 0, 1, 1).shortDeviceId);
        Assert.Equal("internal", new LANTELINDevice("internal", "internal", 0, 1, 1).shortDeviceId);
    }

    [Fact]
    public void TimesAreWrittenAsMinutesSecondsAndHundredths()
    {
        // 65.25 seconds is 1:05 with hundredths 25 at half size; without hundredths 9.99 is cut to
        // 0:09.
        Assert.Equal("1:05<size=50%>25</size>", TimerUtil.TimerToString(65.25f, true));
        Assert.Equal("0:09", TimerUtil.TimerToString(9.99f, false));
        // A countdown rounds up, so 9.01 shows 0:10, and a negative time shows 0:00.
        Assert.Equal("0:10", TimerUtil.CountdownToString(9.01f));
        Assert.Equal("0:00", TimerUtil.CountdownToString(-3));
        // Signed seconds carry − or +, but zero shows no sign.
        Assert.Equal("-1<size=50%>50</size>", TimerUtil.SecsToString(-1.5f, true));
        Assert.Equal("+2", TimerUtil.SecsToString(2, false));
        Assert.Equal("0", TimerUtil.SecsToString(0, false));
    }

    [Fact]
    public void PackerPacksClampedChannelsIntoOneFloat()
    {
        // Four channels take 6 bits each (0 to 63); 2 is clamped to 1, so every channel is 63.
        Assert.Equal(63 + (63 << 6) + (63 << 12) + (63 << 18), Packer.ToFloat(1, 2, 1, 1));
        // −1 is clamped to 0, and 0.5 × 63 = 31.5 is cut to 31 in the top channel.
        Assert.Equal(31 << 18, Packer.ToFloat(new Vector4(-1, 0, 0, 0.5f)));
        // Three channels take 8 bits each, so 0.5 gives 127; two channels take 12 bits each, so 1
        // in the second gives 4095 shifted by 12.
        Assert.Equal(255 + (127 << 8), Packer.ToFloat(1, 0.5f, 0));
        Assert.Equal(4095 << 12, Packer.ToFloat(0, 1));
    }

    [Fact]
    public void TransformHistoryGivesTheSampleOfFrameLagFramesAgo()
    {
        var go = new GameObject("t");
        var buffer = new TransformHistoryBuffer(3);
        for (int i = 1; i <= 5; i++)
        {
            go.transform.localPosition = new Vector3(i, 0, 0);
            buffer.AddSample(go.transform);
            // With a lag of 3 the buffer returns the sample two additions back (5 gives 3), and
            // before it is full it returns the first sample.
            Assert.Equal(i < 3 ? 1 : i - 2, buffer.Position.x);
        }
        var none = new TransformHistoryBuffer(0);
        none.AddSample(go.transform);
        // A lag of 0 returns the latest sample.
        Assert.Equal(5, none.Position.x);
    }
}
