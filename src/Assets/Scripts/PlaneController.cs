/*
 * Drives the plane model and the camera rig through a level run. It listens to GameEngine state,
 * player and level changes, and starts or stops that level's animation. Each frame it turns the
 * animated transform into a lagged camera pose, a target position, and a tilt and offset for the
 * visible plane. Start records the camera and plane z offsets so that PlayAnim can restore them,
 * and Update then eases both towards their near positions while the animator runs. The animator's
 * normalized time becomes gameProgress, and reaching 1 ends the run. In play states, the distance
 * between sensor data and target slows the animation and tints the shared standard material.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlaneController : MonoBehaviour
{
    public Material standardMaterial;
    public Material selectorMaterial;

    /// <summary>
    /// Upward offset range, used in place of the vertical position range only when color feedback
    /// is off and the offset points up (sd.y &lt;= 0, which the y flip turns upwards).
    /// </summary>
    public float posYTopRangeInit = 0.6f;
    public Vector2 posRange = new Vector2(1.5f, 1.5f);
    public Vector2 rotRange = new Vector2(20, 30);

    public float idleSpeedFactor = 0.5f;
    public Color colorIdle = new Color(0.5f, 0.5f, 0.5f);
    public Color colorGood = new Color(0, 0.5f, 0);
    public Color colorBad = new Color(0.5f, 0, 0);

    private static readonly int RUN_HASH = Animator.StringToHash("RUN");
    private static readonly int COLOR_ID = Shader.PropertyToID("_EmissionColor");

    private bool m_colorFeedback = true;

    private GameEngine m_engine;
    private Animator m_anim;
    private Transform m_planes;
    private Renderer m_renderer;

    private Transform m_cam;
    private float m_camFar;
    private float m_planeFar;

    private TransformHistoryBuffer m_transHistory;

    /// <summary>
    /// Reflects the renderer of the currently selected plane child. It is null-guarded because
    /// m_renderer is first assigned in OnPlayerChanged.
    /// </summary>
    public bool visible { get => m_renderer != null && m_renderer.enabled; set { if (m_renderer != null) m_renderer.enabled = value; } }
    /// <summary>
    /// True puts standardMaterial in every material slot and false puts selectorMaterial there.
    /// Unity returns a copy of the materials array, so a new array is built and assigned as a
    /// whole.
    /// </summary>
    public bool colorFeedback
    {
        get => m_colorFeedback;
        set
        {
            m_colorFeedback = value;

            if (m_renderer != null)
            {
                Material toSet = value ? standardMaterial : selectorMaterial;
                var mats = new Material[m_renderer.materials.Length];

                for (int i = 0; i < m_renderer.materials.Length; ++i)
                    mats[i] = toSet;

                m_renderer.materials = mats;
            }
        }
    }

    /// <summary>
    /// The z offsets are read once here, so later runs restart from these starting depths rather
    /// than from wherever Update left them. The final OnPlayerChanged(null) selects child 0 and
    /// assigns m_renderer, which PlayAnim, StopAnim and Update dereference.
    /// </summary>
    void Start()
    {
        m_cam = Camera.main.transform;
        m_camFar = m_cam.localPosition.z;
        m_planes = transform.GetChild(0);
        m_planeFar = m_planes.localPosition.z;
        m_anim = GetComponent<Animator>();

        m_engine = GameEngine.Instance;
        m_engine.AddStateListener(OnStateChanged, false);
        m_engine.AddPlayerListener(OnPlayerChanged, true);
        m_engine.AddLevelListener(OnLevelChanged, true);

        OnPlayerChanged(null);
    }

    /// <summary>
    /// GameInit and GameEnd switch to the selector look and rewind the level animation frozen at
    /// speed 0, so GamePlay only needs to set speed 1. IdlePlay resets the plane offset and plays
    /// at idleSpeedFactor with the idle tint. GameStart leaves everything as is, and any other
    /// state hides the plane and freezes the animator.
    /// </summary>
    void OnStateChanged(GameEngine.State state)
    {
        switch (state)
        {
            case GameEngine.State.GameStart: break;
            case GameEngine.State.GameInit:
            case GameEngine.State.GameEnd:
                colorFeedback = false;
                PlayAnim(0);
                break;
            case GameEngine.State.GamePlay:
                m_anim.speed = 1;
                break;
            case GameEngine.State.IdlePlay:
                m_planes.localPosition = Vector3.zero;
                standardMaterial.SetColor(COLOR_ID, colorIdle);
                colorFeedback = true;
                PlayAnim(idleSpeedFactor);
                break;
            default:
                StopAnim();
                break;
        }
    }

    /// <summary>
    /// The plane index is clamped to the children, so player.plane 5 with 3 children selects child
    /// 2, and a null player selects child 0. Visibility is read from the previously selected
    /// renderer before m_renderer is replaced, so a hidden plane stays hidden after switching.
    /// </summary>
    void OnPlayerChanged(PlayerManager.Player player)
    {
        int planeIndex = Mathf.Min(player?.plane ?? 0, m_planes.childCount - 1);
        bool isVisible = m_renderer == null || m_renderer.enabled;

        for (int i = 0; i < m_planes.childCount; ++i)
        {
            var planeChild = m_planes.GetChild(i);

            planeChild.gameObject.SetActive(i == planeIndex);
            planeChild.GetComponent<Renderer>().enabled = i == planeIndex && isVisible;         // don't switch on invisible plane
        }

        m_renderer = m_planes.GetChild(planeIndex).GetComponent<Renderer>();

        // Reassigning the same value reapplies the materials to the newly selected renderer.
        colorFeedback = m_colorFeedback;
    }

    void OnLevelChanged(int level)
    {
        // Rerunning the state handler restarts the animation named for the new level.
        OnStateChanged(m_engine.state);
    }

    /// <summary>
    /// A fresh history buffer keeps poses from the previous run out of the camera lag. The animator
    /// state name is built from the level, so level 2 plays "Level2" on layer 0 from normalized
    /// time 0.
    /// </summary>
    void PlayAnim(float speed)
    {
        m_transHistory = new TransformHistoryBuffer(Settings.cameraFrameLag);

        SetTransformZ(m_cam, m_camFar);
        SetTransformZ(m_planes, m_planeFar);

        m_renderer.enabled = true;
        m_anim.speed = speed;
        m_anim.Play("Level" + m_engine.level, 0, 0);
    }

    /// <summary>
    /// Also clears the camera lag history, and hides and freezes the plane.
    /// </summary>
    void StopAnim()
    {
        m_transHistory = new TransformHistoryBuffer(Settings.cameraFrameLag);
        m_renderer.enabled = false;
        m_anim.speed = 0;
    }
    /// <summary>
    /// Does nothing before PlayAnim or StopAnim has created the buffer, and nothing after IdleEnd.
    /// </summary>
    void Update()
    {
        if (m_transHistory == null || m_engine.state == GameEngine.State.IdleEnd)
            return;

        var stateInfo = m_anim.GetCurrentAnimatorStateInfo(0);

        // Only animator states tagged RUN drive progress and motion, and only while the plane is
        // shown.
        if (stateInfo.tagHash != RUN_HASH || !m_renderer.enabled)
            return;

        m_engine.gameProgress = Mathf.Min(stateInfo.normalizedTime, 1);

        if (m_engine.gameProgress == 1)
            m_engine.state = m_engine.state == GameEngine.State.GamePlay ? GameEngine.State.GameEnd : GameEngine.State.IdleEnd;

        if (m_anim.speed > 0)
        {
            // Camera and planes approach -cameraNear and 0 at 2 units per second, and Min stops
            // any overshoot. For example, z -3.01 with cameraNear 3 and deltaTime 0.02 lands on
            // -3.
            float speed = 2 * Time.deltaTime;

            if (m_cam.localPosition.z != -Settings.cameraNear)
                SetTransformZ(m_cam, Mathf.Min(m_cam.localPosition.z + speed, -Settings.cameraNear));

            if (m_planes.localPosition.z != 0)
                SetTransformZ(m_planes, Mathf.Min(m_planes.localPosition.z + speed, 0));
        }

        // The camera parent follows the animated transform, delayed by cameraFrameLag samples.
        m_transHistory.AddSample(transform);
        m_cam.parent.localPosition = m_transHistory.Position;
        m_cam.parent.localRotation = m_transHistory.Rotation;
        Vector2 sensorPos = Quaternion.Inverse(m_transHistory.Rotation) * transform.localRotation * Vector3.forward;        // no top-down rotation
        sensorPos.y *= -1;                                                                                                  // inverted y axis
        m_engine.TargetPos = sensorPos * Settings.sensorScale;                                                              // initial device rotation is target

        if (m_engine.state == GameEngine.State.IdlePlay)
        {
            Vector2 target = m_engine.TargetPos;
            // Upward tilt uses 1.6 times the vertical range: with rotRange.y 30 and target.y 0.5,
            // topRot is 48 and the pitch is -24 degrees.
            var topRot = target.y > 0 ? 1.6f * rotRange.y : rotRange.y;
            m_planes.localRotation = Quaternion.Euler(-topRot * target.y, 180, rotRange.x * target.x);
        }
        else
        {
            Vector2 sd = m_engine.SensorData;
            // Without color feedback, the roll range is halved.
            var posXrot = (m_colorFeedback ? 1f : 0.5f) * rotRange.x;
            var topRot = sd.y > 0 ? 1.6f * rotRange.y : rotRange.y;
            m_planes.localRotation = Quaternion.Euler(-topRot * sd.y, 180, posXrot * sd.x);

            // sd becomes the offset from the target, clamped to unit length, so (3,4) becomes
            // (0.6,0.8) with dist 1 and the position offset stays within its range.
            sd -= m_engine.TargetPos;
            var dist = sd.magnitude;

            if (dist > 1)
            {
                sd /= dist;
                dist = 1;
            }

            var range = m_colorFeedback ? 1f : 1.5f;        // larger range for neutral colors (mainly for calibration)

            posXrot = range * posRange.x;
            var topPos = sd.y > 0 || m_colorFeedback ? range * posRange.y : posYTopRangeInit;
            m_planes.localPosition = new Vector3(posXrot * sd.x, -topPos * sd.y, m_planes.localPosition.z);

            // dist is squared here and squared again in the damping, giving the fourth power of
            // the distance: dist 0.5 scales speed by 1 - damping * 0.0625. A frozen animator
            // (speed 0) is left frozen.
            dist *= dist;
            var speed = Settings.speedScale * m_engine.speedFactor;

            if (m_anim.speed > 0)
                m_anim.speed = speed * (1 - Settings.speedDamping * dist * dist);

            if (m_colorFeedback)
                standardMaterial.SetColor(COLOR_ID, Color.Lerp(colorGood, colorBad, dist));
        }
    }

    private void SetTransformZ(Transform trafo, float z)
    {
        trafo.localPosition = new Vector3(trafo.localPosition.x, trafo.localPosition.y, z);
    }

    void OnDestroy()
    {
        if (m_engine != null && GameEngine.HasInstance)
        {
            m_engine.RemoveStateListener(OnStateChanged);
            m_engine.RemovePlayerListener(OnPlayerChanged);
            m_engine.RemoveLevelListener(OnLevelChanged);
        }
    }
}
