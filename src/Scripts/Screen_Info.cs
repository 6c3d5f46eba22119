using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InfoScreen : ScreenBase
{
	private Text m_lblVersion;
	private GameObject m_lblCopyright;

	void Start()
	{
		// Start throws if any of these named children is missing.
		m_lblVersion = transform.Find("lblVersion").GetComponent<Text>();
		m_lblCopyright = transform.Find("lblCopyright").gameObject;
		transform.Find("btnBack").GetComponent<LANTELINButton>().LANTELINAsDefault = true;

		m_lblVersion.text = "Software Version <b>" + Application.version + "</b>";

		GameEngine.Instance.AddScreenSizeListener(OnScreenResize, true);
	}

	public override bool SupportsState(GameEngine.State state)
	{
		return state == GameEngine.State.Info;
	}

	public void OnCloseClicked()
	{
		GameEngine.Instance.state = GameEngine.State.IdlePlay;
	}

	void OnScreenResize(float aspect)
	{
		m_lblCopyright.SetActive(aspect < 2.3f);
	}

	void OnDestroy()
	{
		if (GameEngine.HasInstance)
		{
			GameEngine.Instance.RemoveScreenSizeListener(OnScreenResize);
		}
	}
}
