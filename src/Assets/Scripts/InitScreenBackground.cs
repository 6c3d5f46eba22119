/*
 * A start screen that wires its exit, info and support buttons and adapts its artwork to the
 * selected device and screen shape. A device change switches background, product and logo children
 * and sets the title. A screen-size change moves the title, and a found sensor is remembered for
 * the support link. Handlers added in Awake are removed in OnDestroy, the engine listeners only
 * while the engine still exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class InitScreenBackground : MonoBehaviour
{
    // set in inspector
    public Transform   background;
    public Transform   products;
    public Transform   logos;
    public Text        labelTitle;
    public GameObject  infoScreen;
    public Button      buttonExit;
    public Button      buttonInfo;
    public Button      buttonCloseInfo;
    public Button      buttonSupport;

    // ==== private members ====
    GameEngine         m_engine;
    bool               m_sensorFound;
    RectTransform      m_titleTrafo;


    // === callbacks ===

    void Awake()
    {
        // init UI component actions
        buttonExit.onClick.AddListener(() => Application.Quit());
        buttonInfo.onClick.AddListener(() => infoScreen.SetActive(true));
        buttonCloseInfo.onClick.AddListener(() => infoScreen.SetActive(false));
        buttonSupport.onClick.AddListener(OpenSupportURL);
        LibLANTELIN.SensorFoundEventHandler += OnSensorFound;

        m_titleTrafo = labelTitle.GetComponent<RectTransform>();

        // select device to display
        m_engine = GameEngine.Instance;
        m_engine.AddDeviceListener(OnSelectDevice, true);
        m_engine.AddScreenSizeListener(OnScreenResize, true);
    }

    void OnSensorFound(LANTELINDevice device)
    {
        m_sensorFound = true;
    }

    void OnSelectDevice(LANTELINDevice device)
    {
        // MFTI₂-S-L has the deviceId 0 and should be the last in Unitys Product list
        uint id = device?.deviceId ?? 0;
        // A null device, or an id above the product count, falls back to 0. With three products,
        // id 2 shows background child 2 and product child 1. Id 5 becomes 0, which shows
        // background child 0 and no product.
        if (id > products.childCount)
            id = 0;
        uint? vendorId = device?.vendorId;

        labelTitle.text = device?.deviceName ?? "LANTELIN Jalterio";
        for (int i = 0; i < background.childCount; i++)
            background.GetChild(i).gameObject.SetActive(i == id);
        for (int i = 0; i < products.childCount; i++) {
            var product = products.GetChild(i);
            product.gameObject.SetActive(i + 1 == id);
            // Each product's first child is shown whenever vendorId is not VENDOR_LANTELIN, a null
            // device included.
            product.GetChild(0).gameObject.SetActive(vendorId != LANTELINDevice.VENDOR_LANTELIN);
        }
        for (int i = 0; i < logos.childCount; i++)
            logos.GetChild(i).gameObject.SetActive(vendorId == i);
    }

    void OnScreenResize(float aspect)
    {
        // Wider screens move the title right: 16:9 (about 1.78) keeps x at 316, while 2:1 moves it
        // to 450. The y position is kept.
        m_titleTrafo.anchoredPosition = new Vector2((aspect > 1.8f) ? 450 : 316,
                                                    m_titleTrafo.anchoredPosition.y);
    }

    void OpenSupportURL()
    {
        string url = "https://www.balance-trainer.example/";
        // Any language other than German gets an English path segment. The page variant depends on
        // whether a sensor has been seen since Awake and on the selected device's vendor.
        if (SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode != "de")
            url += "en/";
        url += "support";
        if (!m_sensorFound)
            url += "/nosensor";
        else if (m_engine.device?.vendorId == LANTELINDevice.VENDOR_CALROVO)
            url += "/calrovo";

        Application.OpenURL(url);
    }

    void OnDestroy()
    {
        // This clears every runtime listener on these buttons, not only the ones added in Awake.
        buttonExit.onClick.RemoveAllListeners();
        buttonInfo.onClick.RemoveAllListeners();
        buttonCloseInfo.onClick.RemoveAllListeners();
        buttonSupport.onClick.RemoveAllListeners();
        LibLANTELIN.SensorFoundEventHandler -= OnSensorFound;

        if (m_engine != null && GameEngine.HasInstance) {
            m_engine.RemoveDeviceListener(OnSelectDevice);
            m_engine.RemoveScreenSizeListener(OnScreenResize);
        }
    }
}
