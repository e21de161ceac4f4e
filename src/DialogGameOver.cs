/*
 * Fades in a background and shows this dialog when the game panel's next button is pressed, then
 * branches on the intro flag once showing ends: it either raises EventEndShowing and hides itself
 * and the game panel, or loads the main menu.
 */
using UnityEngine;

public class DialogGameOver : TDialog
{
	public GameObject _FadeOutBgr;
	bool	m_bIsIntroPlayed = true;

	public static event System.Action EventEndShowing = null;

	public override void Awake ()
	{
		base.Awake();
		// Read once here, so save changes made later don't alter the branch taken in EvEndShowing.
		m_bIsIntroPlayed = SaveGame.IsIntroPlayed;
		DialogGamePanel.EventBtnNextPressed += EvBtnNextPressed;
	}

	public override void OnDestroy ()
	{
		base.OnDestroy();
		// The event is static, so without this unsubscribe it would keep calling a destroyed
		// dialog.
		DialogGamePanel.EventBtnNextPressed -= EvBtnNextPressed;
	}
	
	void EvGameOver ()
	{
		_FadeOutBgr.SetActive(true);
		TSingleton<DialogManager>.singleton.ShowDialog(name);
	}
	
	void EvGameWon ()
	{
		_FadeOutBgr.SetActive(true);
		TSingleton<DialogManager>.singleton.ShowDialog(name);
	}
	
	void EvBtnNextPressed ()
	{
		_FadeOutBgr.SetActive(true);
		TSingleton<DialogManager>.singleton.ShowDialog(name);
	}

	public override void EvEndShowing()
	{
		base.EvEndShowing();

		if( m_bIsIntroPlayed )
		{
			if (EventEndShowing != null)
				EventEndShowing();
			
			_DialogInOut.SetVisible(false);
			TSingleton<DialogManager>.singleton.HideDialog("DialogGamePanel");
		}
		else
		{
			System.GC.Collect();
			Application.LoadLevel("MainMenu");
		}
	}

	public override void EvEndHiding()
	{
		base.EvEndHiding();
	}
}
