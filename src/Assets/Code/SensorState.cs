/*
 * Shows which sensor is in use and its connection state by activating, by name, one child of
 * `sensors` and one child of `states`. OnDeviceChanged selects the sensor child whose name equals
 * the lowercased sensorType and shifts the panel horizontally. OnSensorState filters library
 * events, and SetState maps each accepted state onto one of the children named closed, scanning,
 * found or error. m_event holds the last state accepted for the current sensor, so an ERROR or
 * NOT_SUPPORTED state persists until a state other than CLOSED, NOT_FOUND or DISCONNECTED arrives.
 * Listeners are added in OnEnable and removed in OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Display LANTELIN bracelet or internal sensor in top-left corner of browser.
/// </summary>
public class SensorState : MonoBehaviour
{
    public Color normalColor;
    public Color selectedColor;

    public Transform sensors;
    public Transform states;

    /// <summary>
    /// m_posX0 is captured in OnEnable, so each device change sets the position relative to that
    /// base instead of adding offsets.
    /// </summary>
    RectTransform m_trafo;
    float m_posX0;
    Graphic m_sensorObj;
    string m_type, m_event;

    void OnValidate()
    {
        if(sensors == null) {
            Debug.LogError("script SensorState: sensors must not be null!");
        }
        if(states == null) {
            Debug.LogError("script SensorState: states must not be null!");
        }
    }

    void OnEnable()
    {
        m_trafo = GetComponent<RectTransform>();
        m_posX0 = m_trafo.anchoredPosition.x;
        foreach(Transform child in sensors) {
            child.gameObject.SetActive(false);
        }
        foreach(Transform child in states) {
            child.gameObject.SetActive(false);
        }
        // An empty m_event means no event has been accepted yet; OnSensorState relies on this to
        // drop early CLOSED events.
        m_event = "";
        GameEngine.Instance.AddDeviceListener(OnDeviceChanged, true);
        LibLANTELIN.SensorStateEventHandler += OnSensorState;
    }

    void OnDeviceChanged(LANTELINDevice device)
    {
        // If the device is null, m_type is null, no sensor child matches, all of them are hidden
        // and dx falls to 0.
        m_type = device?.sensorType.ToLower();
        m_sensorObj = null;
        foreach(Transform child in sensors) {
            child.gameObject.SetActive(child.name == m_type);
            if(child.name == m_type) {
                m_sensorObj = child.GetComponent<Graphic>();
                if(m_sensorObj != null) {
                    m_sensorObj.color = normalColor;
                }
            }
        }
        float dx;
        switch(m_type) {
            // For example, a base x of 100 with a btle sensor places the panel at 44; an internal
            // sensor places it at 79.
            case "btle" : dx = -56; break;
            case "internal" : dx = -21; break;
            default : dx = 0; break;
        }
        Vector2 v = m_trafo.anchoredPosition;
        v.x = m_posX0 + dx;
        m_trafo.anchoredPosition = v;
    }

    void OnSensorState(string sensorType, string state, string message)
    {
        sensorType = sensorType.ToLower();
        if(m_event == "" && state == "CLOSED") {
            return; // skip all CLOSED states that occur at WiiE start and when connecting another sensor before error
        }

        if(sensorType == m_type) {
            // Example: with m_event ERROR, a DISCONNECTED event is ignored, while SCANNING
            // replaces the error and is shown.
            if(!IsErrorState(m_event) || IsClearErrorState(state)) {
                // error events are only cleared by connected event
                m_event = state;
            } else {
                return; // skip all events that try to overwrite the error state
            }
        }
        // Events with an empty sensorType update the display for whatever sensor is shown, bypass
        // the error lock and leave m_event untouched.
        if(sensorType == m_type || sensorType == "") {
            SetState(state);
        }
    }

    bool IsErrorState(string state)
    {
        return state == "ERROR" || state == "NOT_SUPPORTED";
    }

    bool IsClearErrorState(string state)
    {
        return state != "CLOSED" && state != "NOT_FOUND" && state != "DISCONNECTED";
    }

    void SetState(string sensorState)
    {
        string lowerState;
        switch(sensorState) {
            case "CLOSED" :
            case "NOT_FOUND" :
            case "DISCONNECTED" :
                lowerState = "closed"; break;
            case "SCANNING" :
                lowerState = "scanning"; break;
            case "FOUND" :
            case "CONNECTED" :
                lowerState = "found"; break;
            case "ERROR" :
            case "NOT_SUPPORTED" :
            case "PERMISSION_DENIED" :
            case "PERMISSION_DENIED_PERMANENTLY" :
                lowerState = "error"; break;
            default :
                // Any unlisted state leaves both the icon color and the state children unchanged.
                return;
        }
        if(m_sensorObj != null) {
            // Only CONNECTED uses selectedColor; FOUND shows the same "found" child but keeps the
            // normal color.
            m_sensorObj.color = (sensorState == "CONNECTED") ? selectedColor : normalColor;
        }
        foreach(Transform child in states) {
            child.gameObject.SetActive(child.name == lowerState);
        }
    }

    void OnDisable()
    {
        if(GameEngine.HasInstance) {
            GameEngine.Instance.RemoveDeviceListener(OnDeviceChanged);
        }
        LibLANTELIN.SensorStateEventHandler -= OnSensorState;
    }
}
