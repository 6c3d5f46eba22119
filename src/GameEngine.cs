/*
 * Holds the one persistent engine object that drives the game. It owns the state, player, level,
 * speed factor and device values, most with a change event, and reacts to entering a state by
 * loading the game scene or by starting and stopping result measurements. Changing the level,
 * speed factor or device reloads the shared Results container with all three current values, and
 * every TargetPos assignment records a measurement paired with the latest sensor data. Each frame
 * Update pulls sensor data from the native library unless simulation is on, and raises a
 * screen-size event when the size changes.
 */
using System;
using System.Collections;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/**
 * Global engine class using the singleton pattern and deriving
 * from UnityEngine.MonoBehaviour.
 * 
 * The purpose of this class is to:
 * - Control the overall flow of the application.
 * - Update the global state depending on user actions.
 * - Make all singleton instances available (e.g. GameEngine.Instance.TargetPos)
 * - Process Input from LANTELIN SDK (GameEngine.Instance.SensorData)
 * - Process Events
 */
public class GameEngine : MonoBehaviour
{
    public enum State : int
    {
        Init = 0,
        InitStart,
        LoadGame,
        IdlePlay,
        IdleEnd,
        GameInit,
        GameStart,
        GamePlay,
        GameEnd,
        Info
    };

    // State property with event handling.
    private State m_state = State.IdlePlay;
    /// <summary>
    /// Only a real change is logged and acted on. OnEnterState runs before listeners are notified,
    /// so for example measurements have already started when GamePlay listeners fire.
    /// </summary>
    public State state
    {
        get { return m_state; }
        set
        {
            if (value != m_state)
            {
                Debug.Log("Game Engine State = " + value);
                m_state = value;
                OnEnterState(m_state);
                m_stateEvent.Invoke(m_state);
            }
        }
    }
    [Serializable]
    private class StateEvent : UnityEvent<State> { };
    readonly StateEvent m_stateEvent = new StateEvent();
    /// <summary>
    /// With fireImmediately the action first receives the current state and is then registered, so
    /// a late subscriber starts in sync without waiting for the next change. The other Add*Listener
    /// methods follow the same pattern.
    /// </summary>
    public void AddStateListener(UnityAction<State> action, bool fireImmediately = true)
    {
        if (fireImmediately)
        {
            action(m_state);
        }
        m_stateEvent.AddListener(action);
    }
    public void RemoveStateListener(UnityAction<State> action)
    {
        m_stateEvent.RemoveListener(action);
    }

    // Player property with event handling.
    private PlayerManager.Player m_player;
    public PlayerManager.Player player
    {
        get { return m_player; }
        set
        {
            // While no player is set, any assignment, null included, updates the field and fires
            // the event. After that, only a value that isn't Equal to the current one does.
            if (m_player == null || !m_player.Equals(value))
            {
                Debug.Log("Game Player = " + (value?.name ?? "none"));
                m_player = value;
                m_playerEvent.Invoke(m_player);
            }
        }
    }
    [Serializable]
    private class PlayerEvent : UnityEvent<PlayerManager.Player> { };
    readonly PlayerEvent m_playerEvent = new PlayerEvent();
    public void AddPlayerListener(UnityAction<PlayerManager.Player> action, bool fireImmediately = true)
    {
        if (fireImmediately)
        {
            action(m_player);
        }
        m_playerEvent.AddListener(action);
    }
    public void RemovePlayerListener(UnityAction<PlayerManager.Player> action)
    {
        m_playerEvent.RemoveListener(action);
    }

    // Level property with event handling.
    private int m_level = -1;
    public int level 
    { 
        get { return m_level; }
        set
        {
            // Settings is updated and Results reloaded before listeners run, so handlers see
            // results already loaded for the new level.
            if (value != m_level)
            {
                Debug.Log("Game Engine Level = " + value);
                m_level = value;
                Settings.UpdateLevel(m_level);
                results.Load(m_device, m_level, m_speedFactor);
                m_levelEvent.Invoke(m_level);
            }
        }
    }
    [Serializable]
    private class IntEvent : UnityEvent<int> { };
    readonly IntEvent m_levelEvent = new IntEvent();
    public void AddLevelListener(UnityAction<int> action, bool fireImmediately = true)
    {
        if (fireImmediately)
        {
            action(m_level);
        }
        m_levelEvent.AddListener(action);
    }
    public void RemoveLevelListener(UnityAction<int> action)
    {
        m_levelEvent.RemoveListener(action);
    }

    // Speed factor property with event handling.
    private float m_speedFactor = 1.0f;
    public float speedFactor
    {
        get { return m_speedFactor; }
        set
        {
            // Unlike level and device, a speed change raises no event; it only reloads Results.
            if (value != m_speedFactor)
            {
                Debug.Log("Game Engine Speed factor = " + value);
                m_speedFactor = value;
                results.Load(m_device, m_level, m_speedFactor);
            }
        }
    }

    // Device property with event handling.
    private LANTELINDevice m_device;
    public LANTELINDevice device 
    {
        get { return m_device; }
        set
        {
            if (value != m_device)
            {
                m_device = value;
                results.Load(m_device, m_level, m_speedFactor);
                m_deviceEvent.Invoke(m_device);
            }
        }
    }
    [Serializable]
    private class DeviceEvent : UnityEvent<LANTELINDevice> { };
    readonly DeviceEvent m_deviceEvent = new DeviceEvent();
    public void AddDeviceListener(UnityAction<LANTELINDevice> action, bool fireImmediately = true)
    {
        if (fireImmediately)
        {
            action(m_device);
        }
        m_deviceEvent.AddListener(action);
    }
    public void RemoveDeviceListener(UnityAction<LANTELINDevice> action)
    {
        m_deviceEvent.RemoveListener(action);
    }

    [HideInInspector]
    public bool simulate = true; // simulate disc input from mouse
    [HideInInspector]
    public bool debugMode = true; // debug mode

    // Sensor data
    private Vector2 m_sensorData = Vector2.zero;
    public Vector2 SensorData
    {
        get { return m_sensorData; }
        // Copies the components into the stored vector. When simulate is false, Update overwrites
        // it from the sensor every frame.
        set { m_sensorData.x = value.x; m_sensorData.y = value.y; }
    }

    // Target Pos
    private Vector2 m_targetPos = Vector2.zero;
    public Vector2 TargetPos
    {
        get { return m_targetPos; }
        set
        {
            // Vectors longer than 1 are scaled back onto the unit circle, so (3, 4) with magnitude
            // 5 becomes (0.6, 0.8); shorter ones are kept as they are.
            float m = value.magnitude;
            if (m > 1)
                value /= m; // normalize
            m_targetPos.x = value.x;
            m_targetPos.y = value.y;
            // Every assignment adds one measurement, even when the position didn't change.
            results.AddMeasurement(m_targetPos, m_sensorData);
        }
    }
    
    // The number of rings of the currently used game scene.
    [HideInInspector]
    public int numberOfRings;

    // The game progress as a percentage value from [0 .. 100].
    [HideInInspector]
    public float gameProgress;

    ///<summary>
    /// Provides the container object for game statistics.
    ///</summary>
    public readonly Results results = new Results();

    //-------------------------------------------------------------------------
    //-------------------------------------------------------------------------
    #region Singleton GameEngine

    private static GameEngine _instance;
    public static GameEngine Instance
    {
        get
        {
            // Outside play mode no engine is created, so Instance can return null there.
            if (_instance == null && Application.isPlaying)
            {
                var go = new GameObject("Game Engine");
                // Keeps the engine alive when LoadGame switches scenes, so the loading coroutine
                // and all stored values survive the switch.
                DontDestroyOnLoad(go);

                // The dispatcher sits on the same object; the native library's callbacks queue
                // their work onto it to run on the main thread.
                go.AddComponent<UnityMainThreadDispatcher>();
                _instance = go.AddComponent<GameEngine>();
                // Setting the player and then level 1 (from the initial -1) runs both setters, so
                // Results is first loaded here, with no device set yet.
                _instance.player = PlayerManager.Player.Idle;
                _instance.level = 1;
            }
            return _instance;
        }
    }
    /// <summary>
    /// Lets callers check for the engine without the Instance getter creating one, for example
    /// during teardown.
    /// </summary>
    public static bool HasInstance
    {
        get { return (_instance != null); }
    }
    #endregion
    //-------------------------------------------------------------------------
    //-------------------------------------------------------------------------

    private float m_screenAspect = 1;
    private int m_screenWidth, m_screenHeight;
    private readonly FloatEvent m_screenSizeEvent = new FloatEvent();
    public void AddScreenSizeListener(UnityAction<float> action, bool fireImmediately = true)
    {
        if (fireImmediately)
        {
            UpdateScreenAspect();
            action(m_screenAspect);
        }
        m_screenSizeEvent.AddListener(action);
    }
    public void RemoveScreenSizeListener(UnityAction<float> action)
    {
        m_screenSizeEvent.RemoveListener(action);
    }

    private bool UpdateScreenAspect()
    {
        // Returns true only when width or height differ from the cached values. The cache starts
        // at 0 x 0, so the first call with a real screen always counts as a change. A 1920 x 1080
        // screen gives about 1.78, and a height of 0 gives 1.
        if (m_screenWidth != Screen.width || m_screenHeight != Screen.height)
        {
            m_screenWidth = Screen.width;
            m_screenHeight = Screen.height;
            m_screenAspect = (m_screenHeight > 0 ) ? m_screenWidth / (float)m_screenHeight : 1;
            return true;
        }
        return false;
    }

    [Serializable]
    private class FloatEvent : UnityEvent<float> { };


    void Awake()
    {
        var lang = LibLANTELIN.getSystemLanguage();
        Debug.Log("Language set to: " + lang);

        LanguageManager.DefaultLanguage = "en";
        LanguageManager.Instance.ChangeLanguage(lang);
    }

    void Update()
    {
        if (!simulate)
        {
            LibLANTELIN.getSensorData(ref m_sensorData);
        }

        // Listeners are notified only on frames where the size actually changed.
        if (UpdateScreenAspect())
        {
            m_screenSizeEvent.Invoke(m_screenAspect);
        }
    }

    private void LoadSceneAndSetState(int buildIndex, State state)
    {
        StartCoroutine(LoadSceneAsync(buildIndex, state));
    }

    /// <summary>
    /// The target state is set only after the scene has fully loaded, so listeners reacting to it
    /// find the new scene's objects in place.
    /// </summary>
    private IEnumerator LoadSceneAsync(int buildIndex, State state)
    {
        // The Application loads the Scene in the background as the current Scene runs.
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(buildIndex);

        // Wait until the asynchronous scene fully loads
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
        this.state = state;
    }

    private void OnEnterState(State state)
    {
        switch (state)
        {
            // Entering LoadGame loads build index 1 and moves on to IdlePlay once it is ready.
            case State.LoadGame:
                LoadSceneAndSetState(1, State.IdlePlay);
                break;
            case State.GameInit:
                // Resets progress so a new round starts at 0.
                gameProgress = 0.0f;
                break;
            case State.GamePlay:
                results.StartMeasurements();
                break;
            case State.IdleEnd:
            // Requires a player to be set, since its name is passed to the results.
            case State.GameEnd:
                results.StopMeasurements(m_device, m_level, m_player.name, m_speedFactor);
                break;
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            LibLANTELIN.deactivate();
        }
        else
        {
            LibLANTELIN.activate();
        }
    }
    private void OnApplicationQuit()
    {
        LibLANTELIN.finalize();
        // On the Windows player the process is ended right after the native library is finalized.
        if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            // Kill byproc
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
    }

    void OnDestroy()
    {
        // Clearing the static reference makes HasInstance false and lets Instance create a fresh
        // engine if it is asked again.
        _instance = null;
    }
}
