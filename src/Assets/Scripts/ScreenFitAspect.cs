/*
 * In device builds only, it clamps the screen aspect ratio once, on the first screen-size
 * notification, by shrinking one dimension with Screen.SetResolution and then unsubscribing.
 */
using UnityEngine;

public class ScreenFitAspect : MonoBehaviour
{
    public float maxAspect = 2.5f;
    public float minAspect = 16f / 12f;

    private void Awake()
    {
        if (!Application.isEditor)
            GameEngine.Instance.AddScreenSizeListener(SetupScreen, true);
    }

    /// <summary>
    /// A non-positive limit disables that side. With width 1920 and aspect 1.2 below 4:3, the
    /// height becomes round(1920 / 1.3333) = 1440.
    /// </summary>
    private void SetupScreen(float aspect)
    {
        if (aspect < minAspect && minAspect > 0)
            Screen.SetResolution(Screen.width, (int)Mathf.Round(Screen.width / minAspect), Screen.fullScreenMode);
        else if (aspect > maxAspect && maxAspect > 0)
            Screen.SetResolution((int)Mathf.Round(Screen.height * maxAspect), Screen.height, Screen.fullScreenMode);

        GameEngine.Instance.RemoveScreenSizeListener(SetupScreen);
    }
}
