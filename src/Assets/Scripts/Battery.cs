/*
 * Shows a battery level on a UI slider and colours its fill and frame by that level. Readings
 * arrive through the LibLANTELIN value event while the component is enabled. They are rescaled
 * into the static level, and UpdateLevel redraws. Because the level is static, OnEnable restores
 * the last reading after a scene reload.
 */
using UnityEngine;
using UnityEngine.UI;

public class Battery : MonoBehaviour
{
    public float emptyPercentage = 0.5f;
    public Color normalColor = new Color32(158, 173, 50, 255);
    public Color lowColor = new Color32(221, 221, 56, 255);
    public Color emptyColor = new Color32(204, 0, 0, 255);

    private Slider   m_slider;
    private Outline  m_frame;
    private Graphic  m_fill;

    // battery level with range -1 .. 100
    // remember the last state over scene reloads
    private static float _level = -1;

    private void Awake()
    {
        m_frame  = GetComponentInChildren<Outline>();
        m_slider = GetComponent<Slider>();
        m_fill   = m_slider.fillRect.GetComponent<Graphic>();
    }

    private void OnEnable()
    {
        UpdateLevel();

        LibLANTELIN.SetValueEventHandler += OnSetValue;
    }

    public void ResetLevel() {
        _level = -1;
        UpdateLevel();
    }

    private void OnSetValue(string param, object value)
    {
        if (param == "LANTELIN_batteryLevel") {
            int? level = value as int?;
            float v = level == null ? 0.0f : (float)level;
            // Readings at or below emptyPercentage of 100 map to 0, and 100 stays 100. With 0.5, a
            // reading of 75 gives (75 - 50) / 0.5 = 50, and 40 gives 0. A non-int value counts as
            // 0, and an emptyPercentage of 0 or less yields -1, which hides the display.
            _level = emptyPercentage > 0.0f ? Mathf.Clamp((v - 100.0f * emptyPercentage) / (1.0f - emptyPercentage), 0.0f, 100.0f) : -1.0f;
            UpdateLevel();
        }
    }

    private void UpdateLevel()
    {
        // A level of exactly 0 still shows the children; only a negative level hides them.
        foreach (Transform child in transform)
            child.gameObject.SetActive(_level >= 0.0f);

        if (_level >= 50.0f)
            m_fill.color = normalColor;
        else if (_level >= 25.0f)
            m_fill.color = lowColor;
        else
            m_fill.color = emptyColor;

        if (_level >= 10.0f)
            m_frame.effectColor = normalColor;
        else
            m_frame.effectColor = emptyColor;

        m_slider.value = Mathf.Max(0.0f, _level);
    }

    private void OnDisable()
    {
        LibLANTELIN.SetValueEventHandler -= OnSetValue;
    }

}
