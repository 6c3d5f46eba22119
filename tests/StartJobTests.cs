/*
 * xUnit facts that drive the host through typed commands (sensor announcements, sdk events,
 * clicks, waits, tilts and mouse moves) and then check widgets, screen text and the engine's
 * state. Each test gets a fresh host from the GameTest constructor, and tests run one at a time
 * because parallelization is disabled for the assembly. Later tests build on the GameTest helpers:
 * Connect reaches the calibration screen, and ToIdle goes on through LoadGame into IdlePlay.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameEngine;

public class StartJobTests : GameTest
{
    [Fact]
    public void Job1_ScanListsEachSensorOnceAndStartConnectsTheChosenOne()
    {
        // Two sensors are announced with different vendor and device numbers, then the sdk reports
        // the first one again; the dropdown must still hold exactly two entries.
        Run("sensor btle 0 1 1 AA:BB:CC:DD:EE:01 80", "sensor btle 1 2 1 AA:BB:CC:DD:EE:02 30", "wait 0.2",
            "sdk foundSensor btle:0:1:1:AA:BB:CC:DD:EE:01");
        // In each label the address loses its colons and its leading byte, as both expected
        // strings show.
        Assert.Equal(new[] { "LANTELIN Challenge Disc | btle-BBCCDDEE01", "CALROVO Powerball | btle-BBCCDDEE02" },
            Get<Dropdown>("dropdownSensor").options.Select(o => o.text));
        Assert.True(Get<Button>("InitScreen/btnStart").interactable);

        // Index 0 is the first sensor, so after Start the engine holds that sensor's address and
        // waits in InitStart.
        Run("select dropdownSensor 0", "click InitScreen/btnStart");
        Assert.Equal(State.InitStart, engine.state);
        Assert.Equal("AA:BB:CC:DD:EE:01", engine.device.identifier);
    }

    [Fact]
    public void Job1_WithoutASensorStartStaysOff()
    {
        // With no sensor announced, the click has no effect and the state stays Init.
        Run("wait 1", "click InitScreen/btnStart");
        Assert.False(Get<Button>("InitScreen/btnStart").interactable);
        Assert.Equal(State.Init, engine.state);
    }

    [Fact]
    public void Job1_SimulationPicksTheDemoDeviceAndStartGoesStraightToTheGame()
    {
        // Simulation also sets debug mode, hides the sensor list and shows the demo device in the
        // info label.
        Run("click toggleSimulate");
        Assert.False(Visible("dropdownSensor"));
        Assert.Equal("LANTELIN Challenge Disc | demo-DEMO0001", Text("labelInfo"));
        Assert.True(engine.simulate && engine.debugMode);
        Run("click InitScreen/btnStart");
        // In simulation, Start skips the calibration screen: the state is LoadGame at once and
        // IdlePlay after 0.2 s.
        Assert.Equal(State.LoadGame, engine.state);
        Run("wait 0.2");
        Assert.Equal(State.IdlePlay, engine.state);
    }

    [Fact]
    public void Job1_TheDebugToggleSetsTheDebugMode()
    {
        Run("click toggleDebug");
        Assert.True(engine.debugMode);
        Run("click toggleDebug");
        Assert.False(engine.debugMode);
    }

    [Fact]
    public void Job2_ConnectShowsTheCalibrationAndBatteryAndStartCalibratesIntoTheGame()
    {
        Connect(device: 2);
        Assert.Equal("Sit on the ball upright and keep still.", Text("textCalib"));
        Assert.Equal("Press START", Text("textCalibStart"));
        Assert.Equal(60, Get<Slider>("battery").value);

        // The listener records each slider change; calibration finishes within the click, in ten
        // steps that end at 1.
        var progress = new List<float>();
        Get<Slider>("progressBar").onValueChanged.AddListener(progress.Add);
        Run("click InitStartScreen/btnStart");
        Assert.Equal(10, progress.Count);
        Assert.Equal(1f, progress.Last());
        Assert.Equal(State.LoadGame, engine.state);
        Run("wait 0.2");
        Assert.Equal(State.IdlePlay, engine.state);
    }

    [Fact]
    public void Job2_HintsAppearWhileNothingConnectsAndBackReturnsToInit()
    {
        // This address matches no announced sensor, so the connection never completes and the
        // hints run on their timers.
        Run("sdk foundSensor btle:0:1:1:GONE", "click InitScreen/btnStart", "wait 0.9");
        // The searching hint is still empty at 0.9 s and must show by 1.1 s.
        Assert.Equal("", Text("InitStartScreen/labelAction"));
        Run("wait 0.2");
        Assert.StartsWith("Searching for the sensor", Text("InitStartScreen/labelAction"));
        Assert.Equal("", Text("textCalibStart"));
        // By about 4.1 s the tap hint shows, and Start stays disabled.
        Run("wait 3");
        Assert.Equal("Tap the sensor to wake it up", Text("textCalibStart"));
        Assert.False(Get<Button>("InitStartScreen/btnStart").interactable);

        Run("click InitStartScreen/btnBack");
        Assert.Equal(State.Init, engine.state);
    }

    [Fact]
    public void Job3_TheGameSceneHoldsTheLevelsRingsAndTheIdleFlightLoops()
    {
        ToIdle();
        Assert.Equal(4, engine.numberOfRings);
        var level = Get<Transform>("scene/level1");
        Assert.Equal(4, level.GetComponentsInChildren<MeshRenderer>().Length);
        Assert.Equal(VendorColor.Get(VendorColor.VColor.YellowBtn), level.Find("ringsB/ring1/Ring").GetComponent<MeshRenderer>().material.color);
        Assert.Equal(0.5f, Get<Animator>("Game/Plane").speed);
        Assert.Equal(level.transform.Find("ringsB/lastRing").position.z, Get<Transform>("GameScene/finishRing").position.z);
        Assert.Equal("Tilt the disc to start", Text("circleStart/label"));
        Assert.False(Visible("circleTime"));

        // The idle flight is still playing at 29.5 s, has ended by 30.5 s, and restarts by 35.5 s.
        Run("wait 29.5");
        Assert.Equal(State.IdlePlay, engine.state);
        Run("wait 1");
        Assert.Equal(State.IdleEnd, engine.state);
        Run("wait 5");
        Assert.Equal(State.IdlePlay, engine.state);
    }

    [Fact]
    public void Job3_MovingTheSensorLongEnoughStartsGameInit()
    {
        ToIdle();
        // A tilt held for 0.5 s is too short to start a game; by 1.1 s it has started GameInit.
        Run("tilt 0.5 0.5", "wait 0.5");
        Assert.Equal(State.IdlePlay, engine.state);
        Run("wait 0.6");
        Assert.Equal(State.GameInit, engine.state);
    }

    [Fact]
    public void Job13_InSimulationTheMouseOverTheCircleSetsTheSensorDataAndTheMarkersFollow()
    {
        // The pointer at (1850, 120) must give sensor x 0.625, y 0, and put the actor marker 50
        // units to the right.
        Run("click toggleSimulate", "click InitScreen/btnStart", "wait 0.2", "mouse 1850 120", "wait 0.1");
        Assert.Equal(0.625f, engine.SensorData.x, 3);
        Assert.Equal(0f, engine.SensorData.y, 3);
        Assert.Equal(50f, Get<RectTransform>("circle/actor").anchoredPosition.x, 3);

        Run("mouse 1800 215", "wait 0.1");
        Assert.Equal(1f, engine.SensorData.y, 3);
        // A point far from the circle leaves y at the 1 set by the previous point.
        Run("mouse 100 100", "wait 0.1");
        Assert.Equal(1f, engine.SensorData.y, 3);
    }

    [Fact]
    public void Job13_TheCircleShowsInDebugModeOnly()
    {
        // ToIdle never turns on debug mode, so the circle must stay hidden.
        ToIdle();
        Assert.False(Visible("Libelle/circle"));
    }
}
