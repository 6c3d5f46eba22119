/*
 * Drives the app with scripted host commands (clicks, waits, tilts, screen sizes and simulated SDK
 * messages) and checks the engine state, screen texts, visibility and colours for the info, exit,
 * language, sensor-state, vendor, aspect, logging and battery features. Each test first reaches a
 * starting point with a helper such as ToIdle, ToGameInit or Connect, then alternates Run calls
 * with assertions. Waits are part of the expected timing, so a shorter wait can leave the state
 * one step behind. The static imports let the tests name State, VColor and UseLANTELINScheme
 * without their classes.
 */
using System;
using System.IO;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameEngine;
using static VendorColor;

public class AppJobTests : GameTest
{
    [Fact]
    public void Job9_InfoShowsTheVersionHidesTheCopyrightOnWideScreensAndGoesBack()
    {
        ToIdle();
        Run("wait 31", "click IdleScreen/btnInfo", "wait 5");
        Assert.Equal(State.Info, engine.state);
        Assert.Equal("Software Version <b>1.0.0</b>", Text("lblVersion"));
        Assert.True(Visible("lblCopyright"));
        Run("screen 2300 1000", "wait 0.1");
        Assert.False(Visible("lblCopyright"));
        Run("click InfoScreen/btnBack");
        // Back from the info screen goes to the idle flight, the state that ToIdle started from.
        Assert.Equal(State.IdlePlay, engine.state);
    }

    [Fact]
    public void Job10_InTheIdleFlightExitQuitsTheAppAndFinalisesTheSdk()
    {
        ToIdle();
        // The same button reads EXIT in the idle flight and HOME in a game, so its label shows
        // which dialog it will open.
        Assert.Equal("EXIT", Text("ButtonHomeOrExit/label"));
        Run("click ButtonHomeOrExit", "wait 0.1");
        Assert.Equal("Exit the app?", Text("ExitDialog/label"));
        Assert.False(Visible("IdleScreen/btnInfo"));
        Assert.True(LibLANTELIN.isConnected());
        // Host.Execute returns false for the confirming click, the same value that ends the
        // example's input loop, and the SDK is disconnected by then.
        Assert.False(Host.Execute("click ExitDialog/btnOk", TextWriter.Null));
        Assert.False(LibLANTELIN.isConnected());
    }

    [Fact]
    public void Job10_InAGameExitGoesHomeAndForFiveSecondsAMovedSensorStartsNoGame()
    {
        ToGameInit();
        Assert.Equal("HOME", Text("ButtonHomeOrExit/label"));
        Run("click ButtonHomeOrExit", "wait 0.1");
        Assert.Equal("Exit the game?", Text("ExitDialog/label"));
        Run("click ExitDialog/btnCancel");
        Assert.False(Visible("ExitDialog"));
        Assert.Equal(State.GameInit, engine.state);

        // The two confirmations choose the player and then the level, and 3.2 seconds of centred
        // countdown reach GameStart.
        Confirm();
        Confirm();
        Run("wait 3.2");
        Assert.Equal(State.GameStart, engine.state);
        // The tilt is held from the moment the game is left: after 4.5 seconds the app is still in
        // the idle flight, after 6.1 seconds it is in GameInit, so the moved sensor can only start
        // a game once five seconds have passed.
        Run("click ButtonHomeOrExit", "wait 0.1", "click ExitDialog/btnOk", "tilt 0.5 0.5", "wait 4.5");
        Assert.Equal(State.IdlePlay, engine.state);
        Assert.Equal("EXIT", Text("ButtonHomeOrExit/label"));
        Run("wait 1.6");
        Assert.Equal(State.GameInit, engine.state);
    }

    [Fact]
    public void Job11_TheSdkLanguageIsLoadedAndTheDropdownRelabelsTheScreens()
    {
        // LANG is changed only around Host.Start, so the German language is picked up at start;
        // the finally block puts it back (or sets "C" when it was unset) even if the start throws.
        var lang = Environment.GetEnvironmentVariable("LANG");
        setenv("LANG", "de_DE.UTF-8", 1);
        try
        {
            Host.Start(dataPath);
        }
        finally
        {
            setenv("LANG", lang ?? "C", 1);
        }
        Run("wait 0.1");
        Assert.Equal("de", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        // The stub lists Language.*.xml files sorted by path, so Language.de.xml comes before
        // Language.en.xml and the options are Deutsch, then English.
        Assert.Equal(new[] { "Deutsch", "English" }, Get<LanguageButton>("LanguageButton").options.Select(o => o.text));
        Assert.Equal("Tippe den Sensor an, um ihn zu wecken", Text("InitScreen/labelWakeup"));
        Connect();
        Assert.Equal("Drücke START", Text("textCalibStart"));
        Run("click btnSupport");
        // With German loaded the support URL carries no language segment; after switching to
        // English it carries /en/.
        Assert.Contains("OpenURL: https://www.balance-trainer.example/support\n", log.ToString());

        // Option 1 is English in the sorted list; the texts already on screen change without
        // leaving the screen, and the screen reached afterwards is in English too.
        Run("select LanguageButton 1");
        Assert.Equal("Press START", Text("textCalibStart"));
        Assert.Equal("English", Text("LanguageButton/label"));
        Run("click btnSupport");
        Assert.Contains("OpenURL: https://www.balance-trainer.example/en/support\n", log.ToString());
        Run("click InitStartScreen/btnBack", "wait 0.1");
        Assert.Equal("Tap the sensor to wake it up", Text("InitScreen/labelWakeup"));
    }

    [Fact]
    public void Job12_SensorStatesShowTheIconTheStateAndTheErrorDialog()
    {
        Connect();
        Assert.True(Visible("SensorState/sensors/btle"));
        Assert.True(Visible("states/found"));
        Assert.False(Visible("SensorStateText/dialog"));

        // A SENSOR_state string carries sensor type, state and message separated by colons, the
        // message being everything after the third colon; an ERROR shows the error icon and a
        // dialog with that message.
        Run("sdk setString SENSOR_state:btle:ERROR:radio off");
        Assert.True(Visible("states/error"));
        Assert.Equal("Error", Text("dialog/title"));
        Assert.Equal("radio off", Text("dialog/message"));
        // DISCONNECTED keeps the error icon, SCANNING replaces it, and CONNECTED shows the found
        // icon and closes the dialog.
        Run("sdk setString SENSOR_state:btle:DISCONNECTED:");
        Assert.True(Visible("states/error"));
        Run("sdk setString SENSOR_state:btle:SCANNING:");
        Assert.True(Visible("states/scanning"));
        Run("sdk setString SENSOR_state:btle:CONNECTED:AA");
        Assert.True(Visible("states/found"));
        Assert.False(Visible("SensorStateText/dialog"));
    }

    [Fact]
    public void Job14_TheVendorSetsColoursBackgroundLogoNameAndSupportUrl()
    {
        // Vendor 1 with device 2 names the device CALROVO Powerball, which becomes the background
        // title and selects the vendor's logo, badge and background.
        Connect(vendor: 1, device: 2);
        Assert.Equal("CALROVO Powerball", Text("Background/title"));
        Assert.True(Visible("products/ball/vendorBadge"));
        Assert.True(Visible("background/ball"));
        Assert.True(Visible("Background/logos/CALROVO"));
        Assert.False(Visible("Background/logos/LANTELIN"));

        var start = Get<LANTELINButton>("InitStartScreen/btnStart");
        Assert.Equal(VendorColor.Get(1, VColor.Normal), start.colors.normalColor);
        Assert.Equal(VendorColor.Get(1, VColor.Down), start.colors.pressedColor);
        // The disabled colour is a fixed grey whatever the vendor, while normal and pressed
        // colours come from vendor 1's table.
        Assert.Equal(new Color32(192, 192, 192, 255), start.colors.disabledColor);
        Assert.Equal(VendorColor.Get(1, VColor.GhostDown), Get<LANTELINButton>("btnSupport").colors.pressedColor);
        Assert.Equal(Color.white, Get<LANTELINButton>("btnSupport").colors.normalColor);
        Run("click btnSupport");
        // The support URL ends with the vendor's name in lower case.
        Assert.Contains("/en/support/calrovo\n", log.ToString());

        Run("click InitStartScreen/btnStart", "wait 0.5");
        Assert.Equal(Color.black, Get<TMPro.TextMeshProUGUI>("ButtonHomeOrExit/label").color);
        Run("click IdleScreen/btnInfo", "wait 0.1");
        // The info screen's back button keeps vendor 0's colours although a vendor 1 device is
        // connected, while the player ring in the game uses vendor 1's colours again.
        Assert.Equal(VendorColor.Get(0, VColor.Normal), Get<LANTELINButton>("InfoScreen/btnBack").colors.normalColor);
        Run("click InfoScreen/btnBack", "tilt 0.5 0.5", "wait 1.5", "tilt 0 0", "wait 1");
        Assert.Equal(VendorColor.Get(1, VColor.PurpleDark), Get<SpriteRenderer>("playerRing/container/circleBG").color);
    }

    [Fact]
    public void Job14_WithoutASensorTheSupportUrlSaysNoSensor()
    {
        // Without a connected sensor the support URL ends in nosensor and the title stays the
        // app's own name.
        Run("click btnSupport");
        Assert.Contains("/en/support/nosensor\n", log.ToString());
        Assert.Equal("LANTELIN Jalterio", Text("Background/title"));
    }

    [Fact]
    public void Job15_TheScreenIsCutToItsWidestAspectAndTheRingsMoveWithIt()
    {
        ToIdle();
        // A 3000 by 1000 screen (aspect 3) is cut to aspect 2.5, so the width becomes 2500; the
        // rings move to z = 9 + 5 × (2.5 − 16/9) ≈ 12.61.
        Run("screen 3000 1000", "wait 0.1");
        Assert.Equal(2500, Screen.width);
        Assert.Equal(9 + 5 * (2.5f - 16 / 9f), Get<Transform>("Game/Rings").localPosition.z, 3);
        Run("screen 1000 1000", "wait 0.1");
        // Below 16:9 the slope is 2.5 instead of 5: with aspect 1, z = 9 − 2.5 × (1 − 16/9) ≈
        // 10.94, and at 16:9 both formulas give 9.
        Assert.Equal(9 - 2.5f * (1 - 16 / 9f), Get<Transform>("Game/Rings").localPosition.z, 3);
    }

    [Fact]
    public void Job15_TheNarrowestAspectAndTheInitTitle()
    {
        Run("screen 2000 1000", "wait 0.1");
        // On the init screen a 2000 by 1000 screen puts the title at x = 450.
        Assert.Equal(450, Get<RectTransform>("Background/title").anchoredPosition.x);
        ToIdle();
        Run("screen 1000 1000", "wait 0.1");
        // A square screen is narrower than the narrowest aspect, so the width stays 1000 and the
        // height is cut to 750, an aspect of 4:3.
        Assert.Equal(750, Screen.height);
    }

    [Fact]
    public void Job16_SdkLogsReachTheLogPauseKeepsTheGameAndExitAppQuits()
    {
        ToIdle();
        LibLANTELIN.printLog(1, "sdk says hi");
        Assert.Contains("sdk says hi", log.ToString());
        // A second dispatcher is created and destroyed, as a reloaded scene would do; a log sent
        // afterwards from a worker thread must still reach the log on the main thread.
        var reloaded = new GameObject("dispatcher of a reloaded scene").AddComponent<UnityMainThreadDispatcher>();
        UnityEngine.Object.Destroy(reloaded.gameObject);
        Run("wait 0.1");
        System.Threading.Tasks.Task.Run(() => LibLANTELIN.printLog(1, "sdk thread says hi")).Wait();
        Run("wait 0.1");
        Assert.Contains("sdk thread says hi", log.ToString());
        // Pausing and resuming for a second each leaves the idle flight running.
        Run("pause", "wait 1", "resume", "wait 1");
        Assert.Equal(State.IdlePlay, engine.state);
        // The SDK's @EXIT_APP jump quits like the exit dialog: Execute returns false and the SDK
        // is disconnected.
        Assert.False(Host.Execute("sdk goto @EXIT_APP", TextWriter.Null));
        Assert.False(LibLANTELIN.isConnected());
    }

    [Fact]
    public void SensorStateTextRules_EachErrorHasItsTitleAndMessage()
    {
        // An empty sensor type still opens the dialog, for NOT_FOUND and NOT_SUPPORTED alike.
        Run("sdk setString SENSOR_state::NOT_FOUND:");
        Assert.Equal("No sensor found", Text("dialog/title"));
        Run("sdk setString SENSOR_state::NOT_SUPPORTED:");
        Assert.Equal("This device does not support the sensor.", Text("dialog/message"));
        Run("sdk setString SENSOR_state:btle:ERROR:");
        Assert.Equal("An internal error occurred.", Text("dialog/message"));
        Run("sdk setString SENSOR_state:btle:PERMISSION_DENIED:");
        Assert.Equal("Allow Bluetooth access to connect the sensor.", Text("dialog/message"));
        Run("sdk setString SENSOR_state:btle:PERMISSION_DENIED_PERMANENTLY:");
        Assert.Equal("Permission needed", Text("dialog/title"));
        Assert.Equal("Bluetooth access was denied. Allow it in the system settings.", Text("dialog/message"));
        // NOT_FOUND after a permanent denial keeps the dialog open, and SCANNING without a sensor
        // type closes it.
        Run("sdk setString SENSOR_state:btle:NOT_FOUND:");
        Assert.True(Visible("dialog/title"));
        Run("sdk setString SENSOR_state::SCANNING:");
        Assert.False(Visible("SensorStateText/dialog"));
    }

    [Fact]
    public void SensorStateRules_OtherSensorsAreIgnoredAndOnlyAClearingStateEndsAnError()
    {
        Connect();
        // A state for the internal sensor is ignored while the btle sensor is connected.
        Run("sdk setString SENSOR_state:internal:ERROR:x");
        Assert.True(Visible("states/found"));
        // BTLE in capitals is taken as the connected btle sensor, so the type is matched without
        // regard to case.
        Run("sdk setString SENSOR_state:BTLE:NOT_SUPPORTED:");
        Assert.True(Visible("states/error"));
        // Neither NOT_FOUND nor CLOSED ends the error; FOUND does.
        Run("sdk setString SENSOR_state:btle:NOT_FOUND:", "sdk setString SENSOR_state:btle:CLOSED:");
        Assert.True(Visible("states/error"));
        Run("sdk setString SENSOR_state:btle:FOUND:");
        Assert.True(Visible("states/found"));
    }

    [Fact]
    public void BatteryRules_TheLevelAboveHalfChargeSetsTheBarAndItsColours()
    {
        Connect();
        var battery = Get<Battery>("battery");
        var fill = Get<Image>("battery/fill");
        var frame = Get<Outline>("battery/frame");
        // Right after Connect the bar stands at 60 in the normal colour; a level of 70 turns the
        // fill to the low colour while the frame keeps the normal one.
        Assert.Equal(60, battery.GetComponent<Slider>().value);
        Assert.Equal(battery.normalColor, fill.color);
        Run("sdk setInt LANTELIN_batteryLevel:70");
        Assert.Equal(battery.lowColor, fill.color);
        Assert.Equal(battery.normalColor, frame.effectColor);
        Run("sdk setInt LANTELIN_batteryLevel:52");
        // A level of 52 gives a bar of 4, twice the part above 50, and turns fill and frame to the
        // empty colour; a level of 20 gives 0, not a negative bar.
        Assert.Equal(4, battery.GetComponent<Slider>().value);
        Assert.Equal(battery.emptyColor, fill.color);
        Assert.Equal(battery.emptyColor, frame.effectColor);
        Run("sdk setInt LANTELIN_batteryLevel:20");
        Assert.Equal(0, battery.GetComponent<Slider>().value);
        // After another sensor found through the dropdown is chosen and started, the fill is
        // hidden.
        Run("click InitStartScreen/btnBack", "sdk foundSensor btle:0:1:1:GONE", "select dropdownSensor 1", "click InitScreen/btnStart");
        Assert.False(Visible("battery/fill"));
    }

    [Fact]
    public void VendorColorRules_TheDevicesVendorPicksTheTableAndUnknownVendorsGetLantelins()
    {
        // Without a vendor argument Get uses vendor 0 when no device is set, and the unknown
        // vendor falls back to vendor 0's table.
        Assert.Equal(VendorColor.Get(0, VColor.Normal), VendorColor.Get(VColor.Normal));
        Assert.Equal(VendorColor.Get(0, VColor.Good), VendorColor.Get(LANTELINDevice.VENDOR_UNKNOWN, VColor.Good));
        Assert.NotEqual(VendorColor.Get(0, VColor.Normal), VendorColor.Get(2, VColor.Normal));
        engine.device = new LANTELINDevice("btle", "x", 2, 1, 1);
        // Once a device is set, ToColor follows that device's vendor, here 2.
        Assert.Equal(VendorColor.Get(2, VColor.Normal), VColor.Normal.ToColor());
        // UseLANTELINScheme returns the flag it is given.
        Assert.True(UseLANTELINScheme(true));
        Assert.False(UseLANTELINScheme(false));
    }
}
