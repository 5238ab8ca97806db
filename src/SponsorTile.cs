/*
 * Displays one sponsor task as a tile: title, summary, and a progress bar and count taken from the
 * fighter's stored state. It also shows a claim button with the first reward and an elite or
 * normal background. The swap and claim buttons forward to delegates that the owning panel
 * assigns, passing the cached state or the sponsor.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

public class SponsorTile : Tile<Sponsor>
{
	[SerializeField]
	private Sprite m_NormalBg;
	[SerializeField]
	private Sprite m_EliteBg;
	[SerializeField]
	private Sprite m_SoftIcon;
	[SerializeField]
	private Sprite m_HardIcon;

	/// <summary>
	/// Refreshed from the fighter's sponsor record on every populate, and passed to the swap
	/// handler.
	/// </summary>
	public SponsorState State;
	public Action<SponsorState> Swap = (sponsor) => {};
	public Action<Sponsor> Claim = (sponsor) => {};

	private Text m_TxtTitle;
	private Text m_TxtBody;
	private Image m_ImgBg;
	private ProgressBar m_BarProgress;
	private Text m_TxtProgress;
	private RectButton m_BtnSwap;
	private RectButton m_BtnClaim;
	private Text m_TxtClaim;
	private Image m_ImgClaim;

	protected override void Awake()
	{
		base.Awake();
		m_TxtTitle = m_Transform.FindComponent<Text>("Info/TxtTitle");
		m_TxtBody = m_Transform.FindComponent<Text>("Info/TxtBody");
		m_ImgBg = m_Transform.FindComponent<Image>("Info/ImgBg");
		m_BarProgress = m_Transform.FindComponent<ProgressBar>("ProgressBar");
		m_TxtProgress = m_BarProgress.transform.FindComponent<Text>("Txt");
		m_BtnSwap = m_Transform.FindComponent<RectButton>("Info/BtnSwap");
		m_BtnClaim = m_Transform.FindComponent<RectButton>("BtnClaim");
		m_TxtClaim = m_BtnClaim.transform.FindComponent<Text>("Txt");
		m_ImgClaim = m_BtnClaim.transform.FindComponent<Image>("ImgIcon");
	}

	protected override void PopulateWith(Sponsor data)
	{
		if (data == null)
		{
			Debug.LogError("Data is null");
		}
		if (data.TaskRequirement == null)
		{
			Debug.LogError("Requriement is null");
		}

		// update state
		State = GameState.Fighter.Sponsors.GetState(data.Id);

		m_TxtTitle.text = data.Name;
		m_TxtBody.text = data.Summary;
		m_BarProgress.SetMax(data.TaskRequirement.Max);
		m_BarProgress.IncreaseTo(State.Progress);
		// For example, progress 3 of 10 shows "3 / 10", with the current count recoloured white.
		m_TxtProgress.text = State.Progress.ToString().Recolour(Color.white) + " / " + data.TaskRequirement.Max;

		// The swap button stays visible only while the task is incomplete, no swap has been used,
		// and the sponsor is not a tutorial.
		if (State.IsComplete)
		{
			// becomes the CLAIM button state
			m_BtnSwap.SetActive(false);
		}
		else
		{
			if (GameState.Fighter.Sponsors.HasSwapped)
			{
				m_BtnSwap.SetActive(false);
			}
			else
			{
				m_BtnSwap.SetActive(!data.IsTutorial);
			}
		}

		m_BtnClaim.Toggle(State.IsComplete);

		// Only the first reward is shown, so Rewards needs at least one entry; SOFT uses the soft
		// icon, and any other type uses the hard icon.
		m_ImgClaim.sprite = (data.Rewards[0].Type == RewardType.SOFT) ? m_SoftIcon : m_HardIcon;
		m_TxtClaim.text = data.Rewards[0].Summary;
		m_ImgBg.sprite = (data.IsElite) ? m_EliteBg : m_NormalBg;

		SetProgress(data);
	}

	private void SetProgress(Sponsor sponsor)
	{

	}

	public void OnBtnSwap(Interaction eventData)
	{
		Swap.Invoke(State);
	}

	public void OnBtnClaim(Interaction eventData)
	{
		Claim.Invoke(Item);
	}
}
