/*
 * Shows a masked box with a localized title and message for sensor error events and hides it when
 * CONNECTED or any other unhandled state arrives. Subscription to the library event lasts from
 * OnEnable to OnDisable, and the box starts hidden each time the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Display error states of LANTELIN bracelet or occurances like kCBConnectionStateConnected -- e.g. in a box or frame.
/// </summary>
public class SensorStateText : MonoBehaviour
{
    public GameObject mask;
    public Text title;
    public Text message;

    void OnEnable()
    {
        mask.SetActive(false);
        LibLANTELIN.SensorStateEventHandler += OnSensorState;
    }

    void OnSensorState(string sensorType, string state, string message)
    {
        // Events for a named sensor pass only for ERROR, the permission states or CONNECTED, so
        // the NOT_FOUND and NOT_SUPPORTED cases apply only when sensorType is empty.
        if(sensorType == "" || state == "ERROR" || state == "PERMISSION_DENIED" || state == "PERMISSION_DENIED_PERMANENTLY" || state == "CONNECTED") {
            string titleText, messageText;
            switch(state) {
                case "NOT_FOUND" :
                    titleText = "error.notFound.title".Localize();
                    messageText = "error.notFound".Localize();
                    break;
                case "NOT_SUPPORTED" :
                    titleText = "error.notSupported.title".Localize();
                    messageText = "error.notSupported".Localize();
                    break;
                case "ERROR" :
                    titleText = "error.title".Localize();
                    // The library's own message is preferred, and the localized internal error
                    // text is used only when it is null or empty.
                    messageText = !string.IsNullOrEmpty(message) ? message : "error.internal".Localize();
                    break;
                case "PERMISSION_DENIED" :
                    titleText = "error.permission.title".Localize();
                    messageText = "error.permission".Localize();
                    break;
                case "PERMISSION_DENIED_PERMANENTLY" :
                    titleText = "error.permission.title".Localize();
                    messageText = "error.permPermission".Localize();
                    break;
                default :
                    // CONNECTED and every other state end up here, and the empty title hides the
                    // box.
                    titleText = ""; messageText = ""; break;
            }
            bool show = !string.IsNullOrEmpty(titleText);
            // When the box is hidden the old texts are left in place, because they are not visible
            // anyway.
            if(show) {
                this.title.text = titleText;
                this.message.text = messageText;
            }
            mask.SetActive(show);
        }
    }

    void OnDisable()
    {
        LibLANTELIN.SensorStateEventHandler -= OnSensorState;
    }
}
