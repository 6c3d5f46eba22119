/*
 * Tests the game flow through scripted tilts and clicks: choosing or editing a player on the
 * player ring, choosing a level, the start countdown with lights and beeps, steering the plane
 * during play, the end screen with times, skills and highscores, and the timeouts back to the idle
 * flight. Rings turn while the sensor is tilted, so TiltRight holds a tilt for a given time and
 * then centres and settles for half a second. SeedResults writes a results file before the game
 * starts so that end-screen values can be checked against known earlier runs.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Unity.VectorGraphics;
using Xunit;
using static GameEngine;

public class GameJobTests : GameTest
{
    const string PlayerPage = "playerRing/container/canvas/content/";
    const string LevelPage = "levelRing/container/canvas/content/";
    const string EndPage = "endRing/container/canvas/content/";

    /// <summary>
    /// The tests hold it 2.5 seconds for each page they want to move.
    /// </summary>
    static void TiltRight(float seconds) => Run("tilt 0.8 0", "wait " + seconds, "tilt 0 0", "wait 0.5");

    /// <summary>
    /// Two earlier runs for device 1, level 1, speed 1.0: best 10, average 12, last 14, with
    /// highscores for Ann at 10 and Bo at 14.
    /// </summary>
    void SeedResults() => WriteData("results.xml",
        "<results><result deviceId=\"1\" level=\"1\" speed=\"1.0\"><numberOfRuns>2</numberOfRuns><bestTime>10</bestTime>" +
        "<averageTime>12</averageTime><lastTime>14</lastTime><highscore><score player=\"Ann\" date=\"2026-01-02T00:00:00\" playTime=\"10\" />" +
        "<score player=\"Bo\" date=\"2026-01-03T00:00:00\" playTime=\"14\" /></highscore></result></results>");

    [Fact]
    public void Job4_TiltingRotatesToAddNewWhereANewPlayerIsNamedSavedAndChosen()
    {
        ToGameInit();
        int count = PlayerManager.players.Count;
        Assert.Equal(PlayerManager.players[0], engine.player);
        Run("tilt 0.8 0", "wait 1");
        // After a second of tilt the right indicator is in its third state.
        Assert.True(Visible(PlayerPage.Replace("content/", "UI/right/state3")));
        // One 2.5 second step per existing player moves past the last one to the page for a new
        // player, where no player is chosen.
        TiltRight(2.5f * count);
        Assert.Null(engine.player);
        Assert.Equal("New player", Text(PlayerPage + "page/label"));

        Confirm();
        // The new name and plane are saved to players.xml on OK and the new player becomes the
        // chosen one.
        Run("type inputName Anna", "click planes/plane2", "click editPage/btnOk", "wait 1");
        Assert.Equal(count + 1, PlayerManager.players.Count);
        Assert.Contains("<player name=\"Anna\" plane=\"2\" />", File.ReadAllText(Path.Combine(dataPath, "players.xml")));
        Assert.Equal("Anna", engine.player.name);
        Assert.True(Visible("Plane/planes/plane2"));

        Confirm();
        Assert.Equal("Choose your level", Text("circleLabel/label"));
    }

    [Fact]
    public void Job4_OkWithAnEmptyNameSavesNothingAndAVirusNameShowsTheVirus()
    {
        ToGameInit();
        int count = PlayerManager.players.Count;
        TiltRight(2.5f * count);
        Confirm();
        // OK with an empty name stays on the edit page and adds no player.
        Run("click editPage/btnOk", "wait 1");
        Assert.Equal(count, PlayerManager.players.Count);
        Assert.True(Visible("editPage/inputName"));

        // For this name the edit page shows the virus picture instead of the planes.
        Run("type inputName Covid Kid");
        Assert.True(Visible("editPage/virus"));
        Assert.False(Visible("editPage/planes/plane0"));
    }

    [Fact]
    public void Job4_DeleteAsksFirstAndTheLastPlayerCannotBeDeleted()
    {
        // At least two players are needed so that a deletion can be confirmed.
        if (PlayerManager.players.Count < 2)
            PlayerManager.UpdatePlayer(1, "Extra", 0);
        ToGameInit();
        int count = PlayerManager.players.Count;
        Run("click " + PlayerPage + "page/btnEdit", "wait 1", "click editPage/btnDelete");
        Assert.True(Visible("dlgDelete/btnOk"));
        Assert.False(Visible("editPage/btnOk"));
        Run("click dlgDelete/btnCancel");
        Assert.Equal(count, PlayerManager.players.Count);

        // Each pass deletes the shown player and reopens the edit page; after count − 1 passes
        // only one is left, and its edit page offers no delete button.
        for (int i = 1; i < count; i++)
            Run("click editPage/btnDelete", "click dlgDelete/btnOk", "wait 1", "click " + PlayerPage + "page/btnEdit", "wait 1");
        Assert.Single(PlayerManager.players);
        Assert.True(Visible("editPage/inputName"));
        Assert.False(Visible("editPage/btnDelete"));
    }

    [Fact]
    public void Job5_TheLevelRingOffersTheSettingsLevelsAndConfirmingLoadsTheLevel()
    {
        // Results for device 1 at level 2 are seeded so that choosing level 2 can be seen to load
        // them.
        WriteData("results.xml", "<results><result deviceId=\"1\" level=\"2\" speed=\"1.0\"><numberOfRuns>3</numberOfRuns><bestTime>9</bestTime>" +
            "<averageTime>11</averageTime><lastTime>12</lastTime><highscore /></result></results>");
        ToGameInit();
        Confirm();
        Assert.Equal("Level 1", Text(LevelPage + "page/label"));
        // Outside debug mode the level page has no edit button.
        Assert.False(Visible(LevelPage + "page/btnEdit"));
        TiltRight(2.5f);
        Assert.Equal("Level 2", Text(LevelPage + "page/label"));
        // At the last level the right indicator is hidden because the ring ends there.
        Assert.False(Visible("levelRing/container/canvas/UI/right"));

        Confirm();
        Assert.Equal(2, engine.level);
        // Level 2 has five rings.
        Assert.Equal(5, engine.numberOfRings);
        Assert.Equal(3u, engine.results.numberOfRuns);
    }

    [Fact]
    public void Job5_InDebugModeTheEditPageSetsTheSpeedFactor()
    {
        Run("click toggleDebug");
        ToGameInit();
        Confirm();
        Run("click " + LevelPage + "page/btnEdit", "wait 1");
        // The slider is in tenths, so 10 means 100% and 15 shows 150%; the factor is taken over
        // when the edit page is left.
        Assert.Equal(10, Get<Slider>("sliderSpeed").value);
        Run("slide sliderSpeed 15");
        Assert.Equal("150%", Text("labelSpeed"));
        Run("click " + LevelPage + "editPage/btnBack", "wait 1");
        Assert.Equal(1.5f, engine.speedFactor);
    }

    [Fact]
    public void Job6_TheCountdownRestartsOffCentreThenLightsAndBeepsLeadToGamePlay()
    {
        ToGameInit();
        Confirm();
        Confirm();
        // While the sensor is off centre the countdown keeps restarting at 0:03; it shows the
        // static sector opposite the tilt.
        Run("tilt 0.3 0", "wait 2");
        Assert.Equal("0:03", Text("circleCountdown/label"));
        Assert.False(Visible("content/sectors/stat/R"));
        Assert.True(Visible("content/sectors/stat/L"));
        Run("tilt 0 0", "wait 1.5");
        Assert.Equal("0:02", Text("circleCountdown/label"));
        // Centred, the countdown reaches GameStart after about three seconds.
        Run("wait 1.6");
        Assert.Equal(State.GameStart, engine.state);

        var beeps = Get<Transform>("startRings").GetComponents<AudioSource>();
        Assert.True(Visible("startRings/light1"));
        // Each start light plays the first beep, three in all one second apart; a second later the
        // second beep plays and the game begins.
        Assert.Equal(1, beeps[0].playCount);
        Run("wait 1");
        Assert.True(Visible("startRings/light2"));
        Run("wait 1");
        Assert.True(Visible("startRings/light3"));
        Assert.Equal(3, beeps[0].playCount);
        Assert.Equal(0, beeps[1].playCount);
        Run("wait 1");
        Assert.Equal(1, beeps[1].playCount);
        Assert.Equal(State.GamePlay, engine.state);
    }

    [Fact]
    public void Job7_ThePlaneFollowsTheSensorSlowerAndRedderWhenOffTarget()
    {
        ToGamePlay();
        Assert.Equal(State.GamePlay, engine.state);
        // The game starts with four rings to fly through.
        Assert.Equal("4", Text("GamePlayScreen/circleRings/label"));
        var anim = Get<Animator>("Game/Plane");
        var material = Get<PlaneController>("Game/Plane").standardMaterial;
        int emission = Shader.PropertyToID("_EmissionColor");
        Run("wait 0.5");
        // On target the animation runs at nearly full speed and the emission is greener than red.
        Assert.True(anim.speed > 0.95f);
        Assert.True(material.GetColor(emission).g > material.GetColor(emission).r);

        // A full tilt off target slows the animation below 0.7, turns the emission red and tilts
        // the plane.
        Run("tilt 1 0", "wait 0.5");
        Assert.True(anim.speed < 0.7f);
        Assert.True(material.GetColor(emission).r > material.GetColor(emission).g);
        Assert.NotEqual(Quaternion.identity, Get<Transform>("Game/Plane/planes").localRotation);

        Run("tilt 0 0", "wait 4");
        // After four seconds back on target the timer is between 0:05 and 0:07 and one ring has
        // been passed.
        Assert.Matches("^0:0[5-7]<", Text("circleTimer/label"));
        Assert.Equal("3", Text("GamePlayScreen/circleRings/label"));

        // The tilt y is the negated target y, because the sensor's y axis is opposite to the
        // target's.
        while (engine.state == State.GamePlay)      // the player follows the target
            Run(FormattableString.Invariant($"tilt {engine.TargetPos.x} {-engine.TargetPos.y}"), "wait 0.05");
        Assert.Equal(State.GameEnd, engine.state);
        var quadrants = new[] { Quadrant.Bottom, Quadrant.Right, Quadrant.Top, Quadrant.Left };
        // Following the target keeps every quadrant's dynamic skill at 0.5 or more.
        Assert.All(quadrants, q => Assert.InRange(engine.results.GetMeasurement(q, false), 0.5f, 1f));
    }

    [Fact]
    public void Job8_TheEndScreenShowsTimeAverageSkillsAndHighscoresWhichDeleteClears()
    {
        SeedResults();
        ToGamePlay();
        Run("wait 17");
        Assert.Equal(State.GameEnd, engine.state);
        Assert.Equal("TIME", Text("GameEndScreen/circleTime/topLabel"));
        Assert.StartsWith("0:15", Text("GameEndScreen/circleTime/topText"));
        Assert.Equal("AVERAGE", Text("GameEndScreen/circleTime/bottomLabel"));
        // A 15 second run after the seeded 10 and 14 gives an average of (10 + 14 + 15) / 3 = 13,
        // so the difference shown is +2, in red as the run is slower.
        Assert.StartsWith("+2", Text("GameEndScreen/circleTime/bottomText"));
        Assert.Equal(VendorColor.VColor.Red, Get<CircleTimerLabel>("GameEndScreen/circleTime").bottomColor);
        Assert.Equal("Level 1", Text("circleLevel/label"));

        Run("wait 1");
        foreach (var (name, quadrant) in new[] { ("L", Quadrant.Left), ("T", Quadrant.Top), ("R", Quadrant.Right), ("B", Quadrant.Bottom) })
        {
            float skill = engine.results.GetMeasurement(quadrant, false);
            // Below skillOk is bad, below skillGood neutral, otherwise good; at level 1 skillOk is
            // 0.5, so a skill of 0.4 would be drawn in the bad colour.
            var expected = skill < Settings.skillOk ? VendorColor.VColor.Bad : skill < Settings.skillGood ? VendorColor.VColor.Neutral : VendorColor.VColor.Good;
            Assert.Equal(VendorColor.Get(expected), Get<SVGImage>(EndPage + "page/dyn/" + name).color);
        }

        TiltRight(2.5f);
        Assert.DoesNotContain("Exception", log.ToString());
        var rows = Get<Transform>(EndPage + "score/table").GetComponentsInChildren<HighscoreRow>();
        // The rows are sorted by time: Ann at 10, Bo at 14, then the current player at 15, whose
        // row is the selected one.
        Assert.Equal(new[] { "Ann", "Bo", PlayerManager.players[0].name }, rows.Select(r => r.player));
        Assert.Equal("01/02/2026", rows[0].GetComponentsInChildren<TextMeshProUGUI>()[2].text);
        Assert.True(rows[2].selected && !rows[0].selected);

        // Deleting after confirmation clears the table and removes every score from results.xml.
        Run("click score/btnDelete");
        Assert.True(Visible("score/dlgDelete"));
        Run("click dlgDelete/btnOk");
        Assert.False(Visible("score/dlgDelete"));
        Assert.Empty(Get<Transform>(EndPage + "score/table").GetComponentsInChildren<HighscoreRow>());
        Assert.DoesNotContain("<score", File.ReadAllText(Path.Combine(dataPath, "results.xml")));
    }

    [Fact]
    public void Job8_NewGameGoesToGameInitAndAMinuteWithoutActivityToTheIdleFlight()
    {
        ToGamePlay();
        Run("wait 17");
        // Without earlier runs the end screen shows BEST and FIRST instead of TIME and AVERAGE.
        Assert.Equal("BEST", Text("GameEndScreen/circleTime/topLabel"));
        Assert.Equal("FIRST", Text("GameEndScreen/circleTime/bottomLabel"));
        // Five seconds of right tilt move two pages to the new-game page.
        TiltRight(5);
        Assert.True(Visible(EndPage + "newGame/label"));
        Assert.True(Visible("btnForward"));
        Confirm();
        Assert.Equal(State.GameInit, engine.state);

        Confirm();
        Confirm();
        // Without input the run ends by itself.
        while (engine.state != State.GameEnd)
            Run("wait 0.05");
        // After 59 seconds the end screen is still shown, after 61.5 seconds the idle flight has
        // begun, so the timeout lies between them; the idle screen shows the best time.
        Run("wait 59");
        Assert.Equal(State.GameEnd, engine.state);
        Run("wait 2.5");
        Assert.Equal(State.IdlePlay, engine.state);
        Assert.Equal("BEST", Text("IdleScreen/circleTime/topLabel"));
        Assert.StartsWith("0:15", Text("IdleScreen/circleTime/topText"));
    }

    [Fact]
    public void RingRules_DeadZonesInnerSectorsAndTheEndsOfTheRing()
    {
        ToGameInit();
        const string ui = "playerRing/container/canvas/UI/";
        // At the first player the left indicator is hidden, and tilting left does not change the
        // player.
        Assert.False(Visible(ui + "left"));
        Run("tilt -0.8 0", "wait 2");
        Assert.Equal(PlayerManager.players[0], engine.player);

        // A tilt of 0.5 lights only the first indicator state and the static sector, and the
        // player stays the same.
        Run("tilt 0.5 0", "wait 2");
        Assert.True(Visible(ui + "right/state1"));
        Assert.False(Visible(ui + "right/state2"));
        Assert.True(Visible("playerRing/container/canvas/sectors/stat/R"));
        Assert.False(Visible("playerRing/container/canvas/sectors/dyn/R"));
        Assert.Equal(PlayerManager.players[0], engine.player);

        // Tilting to (0.6, −0.6) or (0.2, 0.2) hides the sectors, and still no page is turned.
        Run("tilt 0.6 -0.6", "wait 2");
        Assert.False(Visible(ui + "right/state1"));
        Assert.False(Visible("playerRing/container/canvas/sectors"));
        Run("tilt 0.2 0.2", "wait 2");
        Assert.False(Visible("playerRing/container/canvas/sectors"));
        Assert.Equal(PlayerManager.players[0], engine.player);

        // After the last player the right indicator is hidden and the left label names the last
        // player.
        TiltRight(2.5f * PlayerManager.players.Count);
        Assert.False(Visible(ui + "right"));
        Assert.Equal(PlayerManager.players.Last().name, Text(ui + "left/label"));
    }
}
