/*
 * Runs a ring-shaped selector as a timed state machine. OnEnable starts a move-in. Update then
 * reads GameEngine.Instance.SensorData every frame and maps it to a sector; holding an outer
 * sector blinks the matching arrow, then rotates to the previous or next item or confirms. A
 * ContentBase component on the same GameObject owns the item list and index, and draws into two
 * content roots: the primary ring, and a copy made in Awake that is swung into view during
 * rotations. EnterState runs one-off entry steps and stamps the start time that Update measures
 * each animation against; arrow clicks, FilpSides, MoveOutAndHide and EnableUI all drive this same
 * machine.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Unity.VectorGraphics;
using static VendorColor;
using TMPro;

/// <summary>
/// Awake needs a ContentBase on the same GameObject, a Canvas below it with sectors/stat,
/// sectors/dyn and content children, and a TextMeshProUGUI under each arrow; a missing piece throws
/// there.
/// </summary>
public class RingSelector : MonoBehaviour
{
    // General settings
    public bool wrapAround = false;

    // Ring parameters
    [Space(10)]
    public GameObject ringContainer;
    public SpriteRenderer ringBackground;
    /// <summary>
    /// Used only as a template: Awake creates a new Material from it for the torus, so setting the
    /// ring color leaves this asset unchanged.
    /// </summary>
    public Material ringMaterial;

    // Navigation buttons
    [Space(10)]
    public RingSelectorNavButton leftArrow;
    public RingSelectorNavButton rightArrow;
    /// <summary>
    /// Whether this arrow starts active in the prefab is read once in Awake, and decides whether
    /// ShowUI may ever show it.
    /// </summary>
    public RingSelectorNavButton downArrow;

    // Optional state
    public bool moveIn = true;
    /// <summary>
    /// When moveIn or moveOut is false, that animation takes its end position on the first Update
    /// and moves on.
    /// </summary>
    public bool moveOut = true;
    /// <summary>
    /// Shared by both moves; zero or less likewise jumps straight to the end.
    /// </summary>
    public float moveDuration = 0.8f;
    public float moveDistance = 5.0f;
    public float blinkDuration = 0.5f; // highlight/blink the selected sector till this amount of time is passed, set to zero to have no highlight/blink effect at all
    /// <summary>
    /// Also times the flip; zero or less finishes a rotation on the next Update and a flip within
    /// two Updates.
    /// </summary>
    public float rotateDuration = 0.8f;
    /// <summary>
    /// The rotation pivot lies max(ringRadius, rotateRadius) behind the ring, which is 12 units
    /// with the defaults.
    /// </summary>
    public float rotateRadius = 12.0f;

    // Torus mesh parameters
    public float ringRadius = 6.0f;
    public float tubeRadius = 0.2f;
    public int numSegments = 64;
    public int numTubes = 4;
    public bool drawRing = true;
    /// <summary>
    /// Applied to the torus GameObject only.
    /// </summary>
    public int ringLayer = 1;

    // Colors for: torus ring, background circle and arrows, arrow backgrounds
    public VColor ringColor = VColor.PurpleRing;
    public VColor darkColor = VColor.PurpleDark;
    public VColor liteColor = VColor.PurpleLite;

    /// <summary>
    /// Found in Awake; every index change and redraw goes through it.
    /// </summary>
    private ContentBase m_content;
    private TextMeshProUGUI m_leftText;
    private TextMeshProUGUI m_rightText;
    private TextMeshProUGUI m_downText;

    // sector indicators (green/blue lines)
    private GameObject[] m_sectorIndicators = new GameObject[6];
    /// <summary>
    /// m_sectorIndicators holds the static L, R, B images in slots 0-2 and the dynamic ones in
    /// slots 3-5, the order UpdateSectorIndicator relies on.
    /// </summary>
    private GameObject m_sectorIndicatorGroup;

    /// <summary>
    /// Kept because ShowUI later switches the down arrow on and off, which would otherwise lose its
    /// prefab state.
    /// </summary>
    private bool m_showDownArrow = true;

    // Content root for sub-classed to put stuff on
    private Transform m_ringContent;

    /// <summary>
    /// A copy of ringContainer without its sectors and UI children, with m_nextRingContent as its
    /// content root. It is visible only while AnimateCircles runs with t above zero.
    /// </summary>
    private GameObject m_nextRing;
    private Transform m_nextRingContent;

    /// <summary>
    /// Holds what ShowUI last applied. m_UIEnabled caps it, so a disabled UI stays hidden whatever
    /// a state asks for.
    /// </summary>
    private bool m_UIVisible = true;
    private bool m_UIEnabled = true;
    /// <summary>
    /// true gives dir = 1 in the flip animation, false gives -1.
    /// </summary>
    private bool m_flipDirectionCW = true; // set when FilpSides() is called


    // States of the ring selector container
    private enum State
    {
        MoveIn,
        Idle,
        Blink,
        Rotate,
        Flip,
        FlipBackside,
        Selected,
        MoveOut
    }

    /// <summary>
    /// The inside values 0-2 mean the input is past the dead zone but short of the outer threshold.
    /// The outer values 3-5 come after them, so sector &gt;= Sector.Left tests for an outer sector.
    /// </summary>
    private enum Sector
    {
        None = -1,
        LeftInside = 0,
        RightInside,
        DownInside,
        Left,
        Right,
        Down
    }

    /// <summary>
    /// Passed to UpdateContent: Selected when the front face settles in Idle or a flip brings it
    /// back, EditPage when a flip turns to the back, and Confirmed on entering Selected.
    /// </summary>
    public enum SelectionState
    {
        Selected,
        EditPage,
        Confirmed,
        Inactive
    }

    /// <summary>
    /// Set by EnterState; Update dispatches on it every frame.
    /// </summary>
    private State m_state;
    /// <summary>
    /// Time.time at the last EnterState. Entering FlipBackside leaves it alone, so the flip keeps
    /// one clock across both halves.
    /// </summary>
    private float m_stateEnterT = 0;

    /// <summary>
    /// The sector the current Blink or Rotate acts on. Rotate goes to the next item only for Right;
    /// AnimateCircles turns +90° only for Left.
    /// </summary>
    private Sector m_sector;
    /// <summary>
    /// Set on entering Blink to the arrow and label that match m_sector.
    /// </summary>
    private RingSelectorNavButton m_arrow;
    private TextMeshProUGUI m_text;

    /// <summary>
    /// True while the back face is shown. It is toggled only when a flip finishes, and is read by
    /// Idle, FlipBackside and the flip angle.
    /// </summary>
    private bool m_isFlipped = false;


    // Base class for the content shown on the ring
    public abstract class ContentBase : MonoBehaviour
    {
        /// <summary>
        /// Derived classes supply the item count and current index; the navigation helpers below
        /// only read and write these two.
        /// </summary>
        public abstract uint numberOfItems { get; }
        public abstract uint index { get; set; }
        protected abstract string GetTitle(uint index);
        /// <summary>
        /// Called with either the primary or the next-ring root. state is null during move-in, and
        /// for the next ring during a rotation.
        /// </summary>
        public abstract void UpdateContent(Transform content, SelectionState? state);

        /// <summary>
        /// Wraps backwards, e.g. 5 items at index 0 give (0 + 5 - 1) % 5 = 4. An index at or past
        /// the count is returned as is, so GotoPrev leaves it there.
        /// </summary>
        private uint prevIndex
        {
            get
            {
                if (index >= numberOfItems)
                    return index;
                return (index + numberOfItems - 1) % numberOfItems;
            }
        }

        /// <summary>
        /// Wraps forwards, e.g. 5 items at index 4 give 0; an out-of-range index is returned
        /// unchanged.
        /// </summary>
        private uint nextIndex
        {
            get
            {
                if (index >= numberOfItems)
                    return index;
                return (index + 1) % numberOfItems;
            }
        }

        /// <summary>
        /// ShowUI hides the left arrow at the start and the right arrow at the end, unless
        /// wrapAround is set.
        /// </summary>
        public bool isAtStart
        {
            get
            {
                return index == 0;
            }
        }

        public bool isAtEnd
        {
            get
            {
                return index >= numberOfItems - 1;
            }
        }

        public void GotoPrev()
        {
            index = prevIndex;
        }

        public void GotoNext()
        {
            index = nextIndex;
        }

        /// <summary>
        /// Uses the wrapped neighbour, so a title exists even when its arrow is hidden.
        /// </summary>
        public string prevTitle
        {
            get
            {
                return GetTitle(prevIndex);
            }
        }

        public string nextTitle
        {
            get
            {
                return GetTitle(nextIndex);
            }
        }

        /// <summary>
        /// Awake calls this twice: first with the primary ring's content root and true, then with
        /// the copied ring's root and false.
        /// </summary>
        public virtual void InitContent(Transform content, bool isPrimaryRing)
        {
        }

        public void AddSelectionListener(UnityAction<SelectionState, uint> action)
        {
            m_selectionEvent.AddListener(action);
        }

        public void RemoveSelectionListener(UnityAction<SelectionState, uint> action)
        {
            m_selectionEvent.RemoveListener(action);
        }

        /// <summary>
        /// Protected, so only derived classes can invoke it; outside code subscribes through the
        /// add/remove methods.
        /// </summary>
        protected readonly SelectionEvent m_selectionEvent = new SelectionEvent();

        /// <summary>
        /// A concrete, serializable subclass of the generic UnityEvent.
        /// </summary>
        [Serializable]
        protected class SelectionEvent : UnityEvent<SelectionState, uint>
        {
        }
    }


    // API callback registration
    public void AddSelectionListener(UnityAction<SelectionState, uint> action)
    {
        // Looks the component up on each call instead of using m_content, so this also works
        // before Awake. With no ContentBase attached, the listener is dropped without notice.
        ContentBase content = GetComponent<ContentBase>();
        if (content)
        {
            content.AddSelectionListener(action);
        }
    }

    public void RemoveSelectionListener(UnityAction<SelectionState, uint> action)
    {
        ContentBase content = GetComponent<ContentBase>();
        if (content)
        {
            content.RemoveSelectionListener(action);
        }
    }

    // API entries
    public void MoveOutAndHide()
    {
        // Allowed from any state, mid-flip or mid-rotation included; InitZoom resets the pose
        // first.
        EnterState(State.MoveOut);
    }

    public void FilpSides(bool clockwise)
    {
        // Ignored while a flip runs, so a second call cannot restart its timing or reverse it
        // halfway.
        if (m_state != State.Flip && m_state != State.FlipBackside)
        {
            m_flipDirectionCW = clockwise;
            EnterState(State.Flip);
        }
    }

    public void EnableUI(bool enable)
    {
        // Applies at once, even mid-animation. While false, ShowUI keeps the arrows hidden, and
        // Idle ignores the sensor because m_UIVisible stays false.
        m_UIEnabled = enable;
        ShowUI(enable);
    }


    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        // Get content component
        m_content = GetComponent<ContentBase>();
        if (!m_content)
        {
            throw new Exception("A script derived from abstract base class ContentBase must be added to the game object!");
        }

        m_leftText = leftArrow.GetComponentInChildren<TextMeshProUGUI>();
        m_rightText = rightArrow.GetComponentInChildren<TextMeshProUGUI>();
        m_downText = downArrow.GetComponentInChildren<TextMeshProUGUI>();

        // Read before any ShowUI call can switch it.
        m_showDownArrow = downArrow.gameObject.activeSelf;

        // Set colors of background and arrows
        ringBackground.color = darkColor.ToColor();
        leftArrow.color = darkColor;
        rightArrow.color = darkColor;
        leftArrow.backgroundColor = liteColor;
        rightArrow.backgroundColor = liteColor;
        downArrow.backgroundColor = VColor.White;

        // The first Canvas found below this object; its sectors and content children are looked up
        // by name.
        Transform ui = GetComponentInChildren<Canvas>().transform;

        Transform sectorIndicatorGroup = ui.Find("sectors");
        m_sectorIndicatorGroup = sectorIndicatorGroup.gameObject;

        var staticSectors = sectorIndicatorGroup.Find("stat");
        m_sectorIndicators[0] = staticSectors.Find("L").gameObject;
        m_sectorIndicators[1] = staticSectors.Find("R").gameObject;
        m_sectorIndicators[2] = staticSectors.Find("B").gameObject;

        var tintColor = liteColor.ToColor();
        // The T image is optional in both groups, and is only tinted when present.
        var image = staticSectors.Find("T")?.GetComponent<SVGImage>();
        if (image != null)
            image.color = tintColor;

        var dynamicSectors = sectorIndicatorGroup.Find("dyn");
        m_sectorIndicators[3] = dynamicSectors.Find("L").gameObject;
        m_sectorIndicators[4] = dynamicSectors.Find("R").gameObject;
        m_sectorIndicators[5] = dynamicSectors.Find("B").gameObject;

        image = dynamicSectors.Find("T")?.GetComponent<SVGImage>();
        if (image != null)
            image.color = tintColor;

        // All six slots must have been found and carry an SVGImage, or this throws.
        foreach (var go in m_sectorIndicators)
            go.GetComponent<SVGImage>().color = tintColor;

        // the root object to add derived Content objects to
        m_ringContent = ui.transform.Find("content");
        m_content.InitContent(m_ringContent, true);

        // init torus with color and settings
        if (drawRing)
        {
            // Built before the ring is copied below, so the copy gets the same torus.
            GameObject torusObj = new GameObject("torus");
            torusObj.layer = ringLayer;
            torusObj.transform.parent = ringContainer.transform;
            torusObj.transform.localPosition = Vector3.zero;
            torusObj.transform.localRotation = Quaternion.Euler(90, 0, 0);

            MeshRenderer torusRenderer = torusObj.AddComponent<MeshRenderer>();

            // The new Material keeps the ring color off the shared ringMaterial.
            Material material = new Material(ringMaterial);
            material.name = "mat" + ringColor;
            material.color = VendorColor.Get(ringColor);

            torusRenderer.material = material;

            Torus torus = torusObj.AddComponent<Torus>();
            torus.segmentRadius = ringRadius;
            torus.tubeRadius = tubeRadius;
            torus.numSegments = numSegments;
            torus.numTubes = numTubes;
        }

        // copy the ring for the right/next side
        m_nextRing = Instantiate(ringContainer, gameObject.transform);
        // The copy above is parented to this object, so the pivot rotation in AnimateCircles moves
        // it too.
        m_nextRing.name = "nextRing";
        ui = m_nextRing.GetComponentInChildren<Canvas>().transform;
        m_nextRingContent = ui.transform.Find("content");
        // The copy keeps only its content. Unity removes these two children at the end of the
        // frame.
        Destroy(ui.Find("sectors").gameObject);
        Destroy(ui.Find("UI").gameObject);

        // Called for the copy only after the primary ring has been set up.
        m_content.InitContent(m_nextRingContent, false);
    }

    // OnEnable is called when the object becomes enabled and active.
    void OnEnable()
    {
        // setup events, see here: https://docs.unity3d.com/ScriptReference/UI.Button.html
        leftArrow.onClick.AddListener(delegate
        {
            // A click skips Blink and rotates at once.
            m_sector = Sector.Left;
            EnterState(State.Rotate);
        });

        rightArrow.onClick.AddListener(delegate
        {
            m_sector = Sector.Right;
            EnterState(State.Rotate);
        });

        downArrow.onClick.AddListener(delegate
        {
            // Confirms without waiting for a blink.
            EnterState(State.Selected);
        });

        // Every enable restarts from the move-in, including after MoveOut has deactivated the
        // object.
        EnterState(State.MoveIn);
    }

    // OnDisable is called when the behaviour becomes disabled or inactive.
    void OnDisable()
    {
        // Clears every runtime listener on the three buttons, so the next OnEnable does not add a
        // second copy of each.
        leftArrow.onClick.RemoveAllListeners();
        rightArrow.onClick.RemoveAllListeners();
        downArrow.onClick.RemoveAllListeners();
    }

    void EnterState(State state)
    {
        m_state = state;
        // FlipBackside keeps the Flip start time, so Update's t carries on from about 0.71 instead
        // of restarting at zero.
        if (state != State.FlipBackside)
            m_stateEnterT = Time.time;

        switch (m_state)
        {
            case State.MoveIn:
                // Hides the arrows and places the object at -moveDistance with every ringContainer
                // child active; the content is drawn with no selection state.
                ShowUI(false);
                InitZoom(true);
                m_content.UpdateContent(m_ringContent, null);

                break;

            case State.Idle:
                // AnimateCircles(0) hides the next ring and clears the pivot rotation. The arrows
                // and the Selected redraw only happen while the front face is shown.
                m_sector = Sector.None;
                ShowUI(!m_isFlipped);
                AnimateCircles(0.0f);
                if (!m_isFlipped)
                    m_content.UpdateContent(m_ringContent, SelectionState.Selected);
                break;

            case State.Blink:
                // Any sector other than Left, Right or Down sets the state straight to Idle,
                // without running Idle's entry steps.
                if (m_sector == Sector.Left)
                {
                    m_arrow = leftArrow;
                    m_text = m_leftText;
                }
                else if (m_sector == Sector.Right)
                {
                    m_arrow = rightArrow;
                    m_text = m_rightText;
                }
                else if (m_sector == Sector.Down)
                {
                    m_arrow = downArrow;
                    m_text = m_downText;
                }
                else
                {
                    m_state = State.Idle;
                }

                break;

            case State.Rotate:
                // The index moves before the sweep, so the next ring below is drawn with the new
                // item. The main ring is redrawn with it when Idle is entered.
                if (m_sector == Sector.Right)
                    m_content.GotoNext();
                else
                    m_content.GotoPrev();

                ShowUI(false);
                // Sets up the pivot and the next ring; the next ring appears from the first Update
                // with t above zero.
                AnimateCircles(0.0f);
                m_content.UpdateContent(m_nextRingContent, null);

                break;

            case State.Flip:
                ShowUI(false);

                break;

            case State.FlipBackside:
                // Runs halfway through a flip: turning to the back draws EditPage, turning back to
                // the front draws Selected.
                var selection = m_isFlipped ? SelectionState.Selected : SelectionState.EditPage;
                m_content.UpdateContent(m_ringContent, selection);
                break;

            case State.Selected:
                ShowUI(false);
                AnimateCircles(0.0f);
                // Nothing changes in Update from here; only MoveOutAndHide, FilpSides, the buttons
                // or a re-enable leave this state.
                m_content.UpdateContent(m_ringContent, SelectionState.Confirmed);
                break;

            case State.MoveOut:
                ShowUI(false);
                // The move-out starts from z = 0, and only the Torus children of ringContainer
                // stay active.
                InitZoom(false);
                break;
        }
    }

    void Update()
    {
        // Seconds since the last entry; each animation below scales this by its own duration.
        float t = Time.time - m_stateEnterT;

        Sector sector = GetSector();

        switch (m_state)
        {
            case State.MoveIn:
                // Eased by t squared: with moveDistance 5 and t = 0.5, z = -5 + 5 × 0.25 = -3.75.
                // Mathf.Lerp clamps t, so overshoot on the last frame still lands on 0.
                t = moveIn && moveDuration > 0.0f ? t / moveDuration : 1.0f;
                transform.localPosition = new Vector3(0, 0, Mathf.Lerp(-moveDistance, 0.0f, t * t));
                if (t >= 1.0f)
                    EnterState(State.Idle);

                break;

            case State.Idle:
                if (!m_UIVisible)
                {
                    // If UI is not visible, we can't possible change anything
                }
                else
                {
                    UpdateSectorIndicator(sector);
                    // An inside sector only lights the indicators; an outer one starts the blink.
                    if (sector >= Sector.Left)
                    {
                        m_sector = sector;
                        EnterState(State.Blink);
                    }
                }

                break;

            case State.Blink:
                // With no blink time, t = 10 skips straight to the action. With 0.5 s, the arrow
                // shows state 3 from 0.5 s and acts at 1.5 s.
                t = blinkDuration <= 0.0f ? 10.0f : t / blinkDuration;

                // There are two situations when we want to interrupt this blinking state:
                // (1) If our current sensor data direction changes away from "m_sector", we will stop blinking and
                //     revert back to Idle.
                // (2) If the UI got hidden while blinking.
                if (sector != m_sector || !m_UIVisible)
                {
                    // Dropping back to the inside variant of the same direction also counts as a
                    // change, since LeftInside differs from Left.
                    EnterState(State.Idle);
                }
                else if (t >= 1.0f)
                {
                    if (t < 3.0f)
                    {
                        m_arrow.state = 3;
                    }
                    else
                    {
                        // The arrow is reset to state 0 before acting: Down confirms, Left and
                        // Right rotate.
                        m_arrow.state = 0;
                        EnterState(m_sector == Sector.Down ? State.Selected : State.Rotate);
                    }
                }

                break;

            case State.Rotate:
                // Returns to Idle after rotateDuration. There AnimateCircles(0) snaps the pivot
                // back, and the main ring shows the new item in the next ring's place.
                t = rotateDuration <= 0.0f ? 1.0f : t / rotateDuration;
                if (t < 1.0f)
                {
                    AnimateCircles(t);
                }
                else
                {
                    EnterState(State.Idle);
                }

                break;

            case State.Flip:
            case State.FlipBackside:
                // Not flipped and clockwise, the angle runs from 0 to 180 as s = t². When flipped
                // it runs from -180 back to 0, e.g. -135 at s = 0.25.
                float dir = m_flipDirectionCW ? 1 : -1;
                t = rotateDuration > 0.0f ? t / rotateDuration : 1.0f;
                float s = t * t;
                float angle = m_isFlipped ? Mathf.Lerp(-dir * 180.0f, 0f, s) : Mathf.Lerp(0, dir * 180.0f, s);
                // swap "front" with "back" content at half flip
                ringContainer.transform.localRotation = Quaternion.Euler(angle, 180f, 0);

                // s reaches 0.5 at t ≈ 0.71, which is about 0.57 s with rotateDuration 0.8; the
                // back content is drawn at that point.
                if (m_state == State.Flip && s >= 0.5f)
                    EnterState(State.FlipBackside);
                else if (t >= 1.0f) {
                    // The flag changes only after the full turn, so Idle can then decide whether
                    // the arrows show.
                    m_isFlipped = !m_isFlipped;
                    EnterState(State.Idle);
                }

                break;

            case State.MoveOut:
                t = moveOut && moveDuration > 0.0f ? t / moveDuration : 1.0f;
                // Eased like the move-in, from z = 0 to +moveDistance. Deactivating fires
                // OnDisable, and a later enable starts over with MoveIn.
                transform.localPosition = new Vector3(0, 0, Mathf.Lerp(0.0f, moveDistance, t * t));
                if (t >= 1.0f)
                    gameObject.SetActive(false);

                break;

            case State.Selected:
                break; // do nothing
        }
    }

    private void ShowUI(bool show)
    {
        // m_UIEnabled overrides any request to show.
        show = show && m_UIEnabled;
        m_UIVisible = show;
        leftArrow.transform.parent.gameObject.SetActive(show);
        // Clears the indicators and arrow states whether showing or hiding.
        UpdateSectorIndicator(Sector.None);
        if (show)
        {
            bool hasText = m_content.numberOfItems > 0;
            // With no items, every arrow is hidden. Otherwise left and right hide at the list ends
            // unless wrapAround is set, e.g. index 0 hides only the left arrow.
            leftArrow.gameObject.SetActive(hasText && (wrapAround || !m_content.isAtStart));
            rightArrow.gameObject.SetActive(hasText && (wrapAround || !m_content.isAtEnd));
            downArrow.gameObject.SetActive(hasText && m_showDownArrow);

            // Set even for a hidden arrow, since the titles come from the wrapped neighbours.
            m_leftText.text = m_content.prevTitle;
            m_rightText.text = m_content.nextTitle;
        }
    }
    private void InitZoom(bool moveIn)
    {
        // Undoes what AnimateCircles may have moved: the next ring is hidden, and the pivot
        // rotation and container position are cleared.
        m_nextRing.SetActive(false);

        transform.localPosition = new Vector3(0, 0, moveIn ? -moveDistance : 0);

        transform.localRotation = Quaternion.identity;
        ringContainer.transform.localPosition = Vector3.zero;

        // only activate main torus ring
        foreach (Transform child in ringContainer.transform)
        {
            // Move-in reactivates every child, including those a previous move-out turned off;
            // move-out keeps only the children with a Torus component.
            child.gameObject.SetActive(moveIn || child.GetComponent<Torus>() != null);
        }
    }

    private void UpdateSectorIndicator(Sector sector)
    {
        // Example: LeftInside shows the group and static L, with the left arrow at state 1. Left
        // adds dynamic L and puts the arrow at state 2.
        m_sectorIndicatorGroup.SetActive(sector != Sector.None);
        m_sectorIndicators[0].SetActive(sector == Sector.LeftInside || sector == Sector.Left);
        m_sectorIndicators[1].SetActive(sector == Sector.RightInside || sector == Sector.Right);
        m_sectorIndicators[2].SetActive(sector == Sector.DownInside || sector == Sector.Down);
        m_sectorIndicators[3].SetActive(sector == Sector.Left);
        m_sectorIndicators[4].SetActive(sector == Sector.Right);
        m_sectorIndicators[5].SetActive(sector == Sector.Down);

        leftArrow.state = sector == Sector.Left ? 2 : sector == Sector.LeftInside ? 1 : 0;
        rightArrow.state = sector == Sector.Right ? 2 : sector == Sector.RightInside ? 1 : 0;
        downArrow.state = sector == Sector.Down ? 2 : sector == Sector.DownInside ? 1 : 0;
    }

    // Animated the circles rotating around
    private void AnimateCircles(float t)
    {
        // Left turns the pivot by +90°; any other sector turns it by -90°.
        int sign = m_sector == Sector.Left ? 1 : -1;

        // The next ring becomes visible only once the sweep has begun.
        m_nextRing.SetActive(t > 0.0f);

        if (t == 0.0f)
        {
            // set position and rotation of the ring and m_nextRing to correct values at the start of the animation, regardless of direction
            float dist = Mathf.Max(ringRadius, rotateRadius);
            transform.localPosition = new Vector3(0, 0, dist); // note container flips around transform, so we don't get coordinate flipped around
            // The root moves out by dist and the container back by the same amount, so the ring
            // stays in place while the pivot now sits dist behind it.
            ringContainer.transform.localPosition = new Vector3(0, 0, -dist);

            Transform next = m_nextRing.transform;
            // Example with Left and dist 12: the next ring sits at x = 12. After the root turns
            // +90° about y, the next ring is at (0, 0, -12) relative to the root, the main ring's
            // old spot, and the main ring swings to (-12, 0, 0).
            next.localPosition = new Vector3(sign * dist, 0, 0);
            next.localRotation = Quaternion.Euler(0, sign * 90, 0);
        }

        // Eased by t squared, so at t = 0.5 the root has turned a quarter of 90°, which is 22.5°.
        transform.localRotation = Quaternion.Euler(0, Mathf.Lerp(0.0f, sign * 90.0f, t * t), 0);
    }

    private Sector GetSector()
    {
        Vector2 v = GameEngine.Instance.SensorData;
        // A squared length below 0.1, about 0.32 long, reports no sector.
        float mag2 = v.SqrMagnitude();
        // Dead zone
        if (mag2 < 0.1f)
            return Sector.None;

        float x = v.x;
        float y = v.y;

        if (x != 0f && y > 0f)
        {
            // In the upper half, |x/y| between 0.625 and 1.6 (about 32° to 58° from the y axis) is
            // a diagonal dead zone, e.g. (0.5, 0.5) gives ratio 1 and None.
            float dxyRatio = Mathf.Abs(x / y);

            // Dead zone
            if (dxyRatio > 0.625f && dxyRatio < 1.6f)
                return Sector.None;
        }

        Sector res;
        // Split by the diagonals. In the lower half, mostly sideways input gives Left or Right and
        // mostly downward input gives None. In the upper half, the larger of |x| and y picks
        // Left/Right or Down; e.g. (-0.8, 0.2) is Left.
        if (x < 0f)
        {
            if (y < 0f) // Q3
            {
                res = x < y ? Sector.Left : Sector.None;
            }
            else // Q2
            {
                res = x < -y ? Sector.Left : Sector.Down;
            }
        }
        else
        {
            if (y < 0f) // Q4
            {
                res = x < -y ? Sector.None : Sector.Right;
            }
            else // Q1
            {
                res = x < y ? Sector.Down : Sector.Right;
            }
        }

        // message sector - continue to next state if can click on button
        if (res == Sector.None ||
            (res == Sector.Left && !leftArrow.IsActive()) ||
            (res == Sector.Right && !rightArrow.IsActive()) ||
            (res == Sector.Down && !downArrow.IsActive()))
            return Sector.None;

        // A direction whose arrow is inactive reads as None. A squared length under 0.4 (about
        // 0.63) gives the inside variant: (-0.5, 0.2) at 0.29 returns LeftInside, while (-0.8,
        // 0.2) at 0.68 stays Left.
        if (mag2 < 0.4f)
        {
            switch (res)
            {
                case Sector.Left:
                    return Sector.LeftInside;
                case Sector.Right:
                    return Sector.RightInside;
                case Sector.Down:
                    return Sector.DownInside;
            }
        }

        return res;
    }
}
