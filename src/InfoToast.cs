/*
 * Fills a toast's text from a localised key or a message's short summary; a tap runs the base
 * dismissal, disables the button and, if the scene HUD is a GymHud, opens its messages.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

/// <summary>
/// A toast with text.
/// </summary>
public class InfoToast : Toast
{
	private Text m_Txt;

	protected override void Awake()
	{
		base.Awake();
		m_Txt = transform.FindComponent<Text>("Button/Body/Txt");
	}

	public void Butter (string key, params object[] args)
	{
		// A key "x" is looked up as "toast-x".
		m_Txt.LocaliseText ("toast-"+key, args);
	}

	public void Butter (MessageState state)
	{
		if(state != null)
		{
			m_Txt.text = state.ShortSummary;
		}
		else
		{
			Debug.Log("Trying to butter toast without any butter :(\n");
		}
	}

	public override void OnBtnTap(Interaction eventData)
	{
		base.OnBtnTap(eventData);
		eventData.Button.ToggleInteractable(false);
		GymHud hud = MonoSingleton<SceneController>.Instance.Hud as GymHud;
		if(hud != null)
		{
			hud.OnBtnMessages(eventData);
		}
	}
}
