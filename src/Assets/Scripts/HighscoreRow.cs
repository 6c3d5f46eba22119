/*
 * Shows one row of a highscore table, with rank, player, date and play time in four child labels.
 * Each property stores its value and refreshes its label, and SetHighscore fills them all from a
 * Results.Highscore or hides the row for null. Awake caches the labels and uses the first child as
 * the row background. OnValidate mirrors the serialized fields into the same children in the
 * editor; the date is not serialized and is not written there.
 */
using System;
using UnityEngine;
using TMPro;

public class HighscoreRow : MonoBehaviour
{
    [SerializeField]
    private uint                    m_rank = 1;
    [SerializeField]
    private string                  m_player = "Player 1";
    private DateTime                m_date = DateTime.Now;
    [SerializeField]
    private float                   m_playTime = 1;
    [SerializeField]
    private bool                    m_selected;
    // ==== private members ====
    private TextMeshProUGUI         m_txtRank;
    private TextMeshProUGUI         m_txtPlayer;
    private TextMeshProUGUI         m_txtDate;
    private TextMeshProUGUI         m_txtScore;
    private GameObject              m_rowBG;

    private readonly static Color
                                    _selectedColor = Color.white;
    private readonly static Color
                                    _textColor = new Color(1, 1, 1, 0.5f);

    public int rank {
        get { return (int)m_rank; }
        set {
            m_rank = (uint)value;
            // Ranks above 99 show as ">99". A negative rank wraps when cast to uint, so -1 becomes
            // 4294967295 and also shows ">99".
            m_txtRank.text = (m_rank > 99) ? ">99" : m_rank.ToString();
            // The background stripe appears only on odd ranks below 10, that is 1, 3, 5, 7 and 9.
            m_rowBG.SetActive(m_rank < 10 && m_rank % 2 == 1);
        }
    }

    public string player {
        get { return m_player; }
        set {
            m_player = value;
            m_txtPlayer.text = m_player;
        }
    }

    public DateTime date {
        get { return m_date; }
        set {
            m_date = value;
            // The format string comes from a localization key, so the date layout follows the
            // loaded language.
            m_txtDate.text = m_date.ToString("format.date".Localize());
        }
    }

    public float playTime {
        get { return m_playTime; }
        set {
            m_playTime = value;
            m_txtScore.text = TimerUtil.TimerToString(m_playTime, true);
        }
    }

    public bool selected {
        get { return m_selected; }
        set {
            // Setting the same value again leaves the label colours untouched.
            if (m_selected != value)
            {
                m_selected = value;
                m_txtRank.color = value ? _selectedColor : _textColor;
                m_txtPlayer.color = value ? _selectedColor : _textColor;
                m_txtDate.color = value ? _selectedColor : _textColor;
                m_txtScore.color = value ? _selectedColor : _textColor;
            }
        }
    }

    public void SetHighscore(int rank, Results.Highscore highscore)
    {
        gameObject.SetActive(highscore != null);
        if (highscore != null) {
            // Called directly so the label references exist even if Unity has not yet run Awake on
            // this object, for example while a parent is inactive.
            Awake();
            this.rank = rank;
            player = highscore.player;
            date = highscore.date;
            playTime = highscore.playTime;
        }
    }

    // ==== callbacks ====

    void Awake()
    {
        // get component references in children
        var labels = GetComponentsInChildren<TextMeshProUGUI>(true);
        // Assumes the four labels appear in this order among the children, inactive ones included.
        m_txtRank = labels[0];
        m_txtPlayer = labels[1];
        m_txtDate = labels[2];
        m_txtScore = labels[3];
        m_rowBG = transform.GetChild(0).gameObject;
    }

    void OnValidate()
    {
        // get components
        var labels = GetComponentsInChildren<TextMeshProUGUI>();
        var txtRank = labels[0];
        var txtPlayer = labels[1];
        var txtDate = labels[2];
        var txtScore = labels[3];

        transform.GetChild(0).gameObject.SetActive(m_rank < 10 && m_rank % 2 == 1);
        txtRank.text = (m_rank > 99) ? ">99" : m_rank.ToString();
        txtPlayer.text = m_player;
        txtScore.text = TimerUtil.TimerToString(m_playTime, true);

        txtRank.color = m_selected ? _selectedColor : _textColor;
        txtPlayer.color = m_selected ? _selectedColor : _textColor;
        txtDate.color = m_selected ? _selectedColor : _textColor;
        txtScore.color = m_selected ? _selectedColor : _textColor;
    }
}
