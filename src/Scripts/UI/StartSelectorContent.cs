/*
 * Supplies ring content with no items and empty titles, so RingSelector hides all three arrows and
 * no sensor direction moves it out of Idle. This component instead lights its own eight sector
 * indicators from the sensor every frame. It copies them into the primary ring only.
 */
using UnityEngine;

public class StartSelectorContent : RingSelector.ContentBase
{
    public Transform sectors;    // set from prefab in editor

    public override uint numberOfItems { get { return 0; } }
    public override uint index { get; set; }
    protected override string GetTitle(uint index) { return ""; }

    // Sector indicators for start selector
    private GameObject[] m_sectorIndicators = new GameObject[8];


    // Setup sector indicator state
    public override void InitContent(Transform content, bool isPrimaryRing)
    {
        if (isPrimaryRing)
        {
            // Placed first among the content children, so it is drawn beneath the rest.
            Transform o = GameObject.Instantiate(sectors, content);
            o.SetAsFirstSibling();
            o.name = "sectors";
            o.gameObject.SetActive(true);


            var static8Directions = o.Find("stat");
            // Slots 0-3 hold the static B, R, T, L images and slots 4-7 the dynamic ones in the
            // same order.
            m_sectorIndicators[0] = static8Directions.Find("B").gameObject;
            m_sectorIndicators[1] = static8Directions.Find("R").gameObject;
            m_sectorIndicators[2] = static8Directions.Find("T").gameObject;
            m_sectorIndicators[3] = static8Directions.Find("L").gameObject;

            var dynamic8Directions = o.Find("dyn");
            m_sectorIndicators[4] = dynamic8Directions.Find("B").gameObject;
            m_sectorIndicators[5] = dynamic8Directions.Find("R").gameObject;
            m_sectorIndicators[6] = dynamic8Directions.Find("T").gameObject;
            m_sectorIndicators[7] = dynamic8Directions.Find("L").gameObject;
        }
    }

    // Nothing to update
    public override void UpdateContent(Transform content, RingSelector.SelectionState? state) { return; }

    void Update()
    {
        Vector2 v = GameEngine.Instance.SensorData;
        int idx;
        float mag2 = v.SqrMagnitude();
        // Dead zone
        if (mag2 < Settings.startEpsilon2)
        {
            // -99 matches no slot, so all eight stay shown at rest.
            idx = -99;
        }
        else
        {
            idx = (int)v.GetQuadrant();
            // From squared length 0.57 on, the index moves into the dynamic half.
            if (mag2 >= 0.57f)
                idx += 4;
        }

        for (var i = 0; i < 8; i++)
        {
            // If the quadrant value is 1, a squared length of 0.7 gives idx 5, which hides slots 5
            // and 1.
            m_sectorIndicators[i].SetActive(i != idx && i != idx - 4);
        }
    }
}
