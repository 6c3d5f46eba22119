/*
 * An overlay that shows the engine's target and sensor positions as two markers in a round field.
 * In simulate mode, the mouse stands in for the sensor. It is visible only in debug mode, which is
 * rechecked at each state change. Positions are exchanged with the engine in a unit range and
 * scaled by m_maxR for display.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// Simulate virtual LANTELIN sensor position for testing a LANTELIN application.
/// </summary>

public class Libelle : MonoBehaviour
{
    public bool resetWhenOutside;

    // ==== private members ====
    GameEngine                  m_engine;
    GameObject                  m_object;
    RectTransform               m_trafo;
    RectTransform               m_targetTrafo;
    RectTransform               m_actorTrafo;
    float                       m_maxR;
    GraphicRaycaster            m_raycaster;
    PointerEventData            m_pointerEventData;

    // ==== callbacks ====

    void Start()
    {
        m_object = transform.GetChild(0).gameObject;
        m_trafo = m_object.GetComponent<RectTransform>();
        var mainImg = m_object.GetComponent<Image>();
        foreach (var img in m_object.GetComponentsInChildren<Image>())
        {
            // Among the overlay's child images other than its own, the first becomes the target
            // marker and any later one the actor marker, so with more than two images the last one
            // wins.
            if (img != mainImg)
            {
                if (m_targetTrafo == null)
                    m_targetTrafo = img.rectTransform;
                else
                    m_actorTrafo = img.rectTransform;
            }
        }

        float markerDiameter = m_actorTrafo.rect.size.x;
        // This is the largest radius for a marker centre: half of 90% of the field width minus the
        // marker diameter, for example 0.5 * (200 * 0.9 - 20) = 80.
        m_maxR = 0.5f * (m_trafo.rect.size.x * 0.9f - markerDiameter);

        // prepare raycasting for the overlay
        m_raycaster = GetComponentInParent<GraphicRaycaster>();
        m_pointerEventData = new PointerEventData(GetComponentInParent<EventSystem>());

        m_engine = GameEngine.Instance;
        m_engine.AddStateListener(OnStateChanged, true);
    }

    private void OnStateChanged(GameEngine.State state)
    {
        m_object.SetActive(m_engine.debugMode);
    }

    void Update()
    {
        if (!m_object.activeSelf)
            return;

        if (m_engine.simulate)
        {
            var results = new List<RaycastResult>();
            bool onOverlay = false;
            var sensorData = Vector2.zero;

            m_pointerEventData.position = Input.mousePosition;
            m_raycaster.Raycast(m_pointerEventData, results);
            foreach (var result in results)
            {
                if (result.gameObject == m_object)
                {
                    // check length and normalize for maxR:
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(m_trafo, result.screenPosition, null, out sensorData);
                    float m = sensorData.magnitude;
                    // Points within m_maxR are scaled into the unit disc, and points outside are
                    // cut to length 1. With m_maxR 80, (40, 0) gives (0.5, 0) and (160, 0) gives
                    // (1, 0).
                    sensorData /= (m > m_maxR) ? m : m_maxR;
                    onOverlay = true;
                    break;
                }
            }
            // With resetWhenOutside set, a pointer off the field writes zero and recentres the
            // sensor; otherwise the last value is kept.
            if (resetWhenOutside || onOverlay)
                m_engine.SensorData = sensorData;
        }

        // This also runs outside simulate mode, so real sensor data is displayed the same way.
        m_targetTrafo.anchoredPosition = m_engine.TargetPos * m_maxR;
        m_actorTrafo.anchoredPosition = m_engine.SensorData * m_maxR;
    }

    void OnDestroy()
    {
        if (GameEngine.HasInstance)
        GameEngine.Instance.RemoveStateListener(OnStateChanged);
    }
}
