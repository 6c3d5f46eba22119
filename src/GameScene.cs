/*
 * Builds and removes the ring course of the current level, and shows or hides parts of the scene
 * according to the engine state. On start it subscribes to state and level changes. Each level
 * change first clears the rings under every other level object, then clones a configured torus
 * under each child of each replacement group of the matching level, coloring each group and
 * storing the ring count in the engine. State changes toggle the scene and the finish-ring
 * markers.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One entry per ring group: groupName names a child of the level object, and every child of that
/// group gets a ring in color.
/// </summary>
[Serializable]
public class ReplacementGroup
{
    public string groupName;
    public VendorColor.VColor color;
};

/// <summary>
/// Provides the behaviour for a game scene:
///  The attached Scene must have a scene hierarchy like: Scene/Levels/Level1, Scene/Levels/Level2, ..
///  Each of those level objects must have a children game objects with replacement group names specified
///  in the replacementGroups field. 
///  They will will be overridden with the specified color upon OnLevelChanged.
/// </summary>
public class GameScene : MonoBehaviour
{
    public float ringRadius = 6.0f;
    public float tubeRadius = 0.2f;
    public int numSegments = 64;
    public int numTubes = 4;
    public Material ringMaterial;
    public ReplacementGroup[] replacementGroups;

    private GameEngine   m_engine;
    private GameObject   m_sceneParent;
    private GameObject   m_finishRing;

    /// <summary>
    /// Find returns null for a missing "scene" or "finishRing" child, so both must exist. Both
    /// listeners fire at once with the current values, so the current level's rings are built right
    /// here.
    /// </summary>
    void Start()
    {
        m_sceneParent = transform.Find("scene").gameObject;
        m_finishRing  = transform.Find("finishRing").gameObject;

        m_engine = GameEngine.Instance;
        m_engine.AddStateListener(OnStateChanged);
        m_engine.AddLevelListener(OnLevelChanged);
    }

    private void OnLevelChanged(int level)
    {
        // removes all level childs but the active/new one
        for (int n = 0; n < m_sceneParent.transform.childCount; n++)
        {
            var level_obj = m_sceneParent.transform.GetChild(n);
            // A level object matches only the exact name "level" plus the number, such as "level2"
            // for level 2. Removal runs first, so the count set by AddRings is the one that
            // remains.
            if (level_obj.name != "level" + level)
              RemoveRings(level_obj);

        }
        // works on the new level object:
        for (int n = 0; n < m_sceneParent.transform.childCount; n++)
        {
            var level_obj = m_sceneParent.transform.GetChild(n);
            if (level_obj.name == "level" + level)
                AddRings(level_obj);
        }
    }

    /// <summary>
    /// adds Torus shapes in colour of defined ReplacementGroup
    /// </summary>
    /// <param name="scene"></param>
    private void AddRings(Transform scene)
    {
        // The template is created, configured and destroyed within this call; each clone copies
        // its Torus settings and its renderer.
        var torus = new GameObject("Torus");
        torus.transform.localRotation = Quaternion.Euler(90, 0, 0);
        var mr = torus.AddComponent<MeshRenderer>();
        var torusShape = torus.AddComponent<Torus>();
        torusShape.segmentRadius = ringRadius;
        torusShape.tubeRadius = tubeRadius;
        torusShape.numSegments = numSegments;
        torusShape.numTubes = numTubes;

        m_finishRing = transform.Find("finishRing").gameObject;
        int numRings = 0;
        foreach (var group in replacementGroups)
        {

            // The template's material is replaced for each group before cloning, so all rings of a
            // group share that group's color.
            mr.material = new Material(ringMaterial) { 
                name = "mat" + group.color,
                color = VendorColor.Get(group.color)
            };

            // Every group name must exist under the level object, or the loop over its children
            // fails.
            var replacementGroup = scene.Find(group.groupName);
            // Mesh instantiate
            for (int i = 0; i < replacementGroup.childCount; i++)
            {
                var parent = replacementGroup.GetChild(i);
                var go = Instantiate(torus, parent);
                go.name = "Ring";
                go.layer = m_sceneParent.layer;

                // A child named "lastRing" moves the finish ring to its position and rotation.
                if (m_finishRing && parent.name == "lastRing")
                {
                    m_finishRing.transform.SetPositionAndRotation(parent.position, parent.rotation);
                }

                numRings++;
            }
        }
        Destroy(torus);
        // Two groups with 5 and 3 children, for example, set numberOfRings to 8.
        m_engine.numberOfRings = numRings;
        scene.gameObject.SetActive(true);
    }

    private void RemoveRings(Transform scene)
    {
        scene.gameObject.SetActive(false);

        foreach (var group in replacementGroups)
        {
            var replacementGroup = scene.Find(group.groupName);

            // Destroy instantiated objects
            for (int i = 0; i < replacementGroup.childCount; i++)
            {
                var parent = replacementGroup.GetChild(i);

                for (int j = 0; j < parent.childCount; j++)
                {
                    // Destroy takes effect at the end of the frame, so childCount stays fixed
                    // while this loop runs.
                    Destroy(parent.GetChild(j).gameObject);
                }
            }
        }
        m_engine.numberOfRings = 0;
    }

    void OnStateChanged(GameEngine.State state)
    {
        m_sceneParent.SetActive(state.Is3DState());

        // finishRing needs children named "IdleEnd" and "GameEnd". The idle marker shows during
        // IdlePlay and IdleEnd, the game marker only during GamePlay.
        var idleEnd = m_finishRing.transform.Find("IdleEnd").gameObject;
        var gameEnd = m_finishRing.transform.Find("GameEnd").gameObject;
        idleEnd.SetActive(state == GameEngine.State.IdlePlay || state == GameEngine.State.IdleEnd);
        gameEnd.SetActive(state == GameEngine.State.GamePlay);
    }

    void OnDestroy()
    {
        // HasInstance keeps this from removing listeners on an engine that was already destroyed.
        if (m_engine != null && GameEngine.HasInstance)
        {
            m_engine.RemoveStateListener(OnStateChanged);
            m_engine.RemoveLevelListener(OnLevelChanged);
        }
    }
}
