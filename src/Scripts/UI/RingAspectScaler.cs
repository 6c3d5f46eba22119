/*
 * Moves this transform along local z as the screen aspect ratio changes, listening for screen-size
 * changes from Awake until OnDestroy.
 */
using UnityEngine;

public class RingAspectScaler : MonoBehaviour
{
    public float standardDistance = 9;
    public float standardAspect   = 16 / 9f;

    #region Code

    private void Awake()
    {
        GameEngine.Instance.AddScreenSizeListener(OnScreenResize, true);
    }

    private void OnDestroy()
    {
        // Skips removal when the engine instance no longer exists.
        if (GameEngine.HasInstance)
            GameEngine.Instance.RemoveScreenSizeListener(OnScreenResize);
    }

    private void OnScreenResize(float aspect)
    {
        float aspectDelta    = aspect - standardAspect;
        // Any departure from the standard aspect pushes the ring further away. With a standard
        // aspect of 16/9, both 2.0 and 4/3 give a distance of about 10.11.
        float distanceFactor = aspectDelta > 0 ? 5 : -2.5f;

        float distance = standardDistance + distanceFactor * aspectDelta;
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, distance);
    }

    #endregion
}
