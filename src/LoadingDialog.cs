/*
 * A loading screen that shows one random tip. AutoPlay is false, so Dialogger does not show it on
 * spawn and it stays hidden until Show is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingDialog : Dialog
{
	const int MaxTips = 20;
	
	private Text m_TxtTip;
	
	public override bool AutoPlay { get { return false; } }
	public override bool PlaySfx { get { return false; } }
	
	protected override void Awake()
	{
		base.Awake();
		
		m_TxtTip = m_Transform.FindComponent<Text>("Tip/Txt");
	}
	
	protected override void Start()
	{
		base.Start();
		
		// For example, a roll of 7 gives the localisation key "tip7".
		int random = Utilities.GetRandom(1,MaxTips);
		m_TxtTip.LocaliseText("tip" + random);
	}
	
	public void Show(bool fade, System.Action callback)
	{
		if(fade)
		{
			m_Animation.Play(TransitionType.Enter, callback);
		}
		else
		{
			// Without a fade, the dialog appears at once and the callback waits one frame.
			EnterInstant();
			this.WaitForFrame(callback);
		}
		
		MusicMan.Instance.Loading();
	}
}
