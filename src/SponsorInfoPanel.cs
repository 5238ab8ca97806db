/*
 * Detail view for one sponsor quest. Initialise stores the state and sponsor and fills up to two
 * reward slots. SetState then shows either the claim button when the quest is complete, or a
 * progress text. The claim button hands the stored sponsor to the Claim delegate set by the owner.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

public class SponsorInfoPanel : HudPanel
{
  /// <summary>
  /// Defaults to an empty delegate so a claim with no owner does nothing.
  /// </summary>
  public Action<Sponsor> Claim = delegate { };

  SponsorState m_State;
  Sponsor m_Sponsor;

  Transform m_Progress;
  Transform m_Claim;
  Text m_TxtProgress;

  List<SponsorReward> m_Rewards;

  protected override void Awake()
  {
    base.Awake();

    m_Progress = m_Transform.FindChild("State/Progress");
    m_Claim = m_Transform.FindChild("State/Claim");
    m_TxtProgress = m_Progress.FindComponent<Text>("TxtProgress");

    m_Rewards = new List<SponsorReward>();
    m_Rewards.Add(m_Transform.FindComponent<SponsorReward>("Info/Reward1"));
    m_Rewards.Add(m_Transform.FindComponent<SponsorReward>("Info/Reward2"));
  }

  public void Initialise(SponsorState state, Sponsor sponsor)
  {
    m_State = state;
    m_Sponsor = sponsor;

    // Setup Rewards
    m_Rewards.ForEach(r => r.SetActive(false));

    // Only two slots exist, so a sponsor is expected to carry at most two rewards; unused slots
    // stay hidden.
    for (int i = 0; i < sponsor.Rewards.Count; i++)
    {
      m_Rewards[i].SetActive(true);
      m_Rewards[i].Initialise(sponsor.Rewards[i]);
    }

    SetState();
  }

  void SetState()
  {
    if (m_State.IsComplete)
    {
      m_Claim.SetActive(true);
      m_Progress.SetActive(false);
    }
    else
    {
      m_Claim.SetActive(false);
      m_Progress.SetActive(true);

      // Progress 3 of a maximum of 10 reads "3 / 10" followed by a newline, then the task
      // requirement message and, if present, the product requirement message.
      var progress = m_State.Progress + " / " + m_Sponsor.TaskRequirement.Max + "\n";
      progress += m_Sponsor.TaskRequirement.TestMessage();

      if (m_Sponsor.ProductRequirement != null)
        progress += m_Sponsor.ProductRequirement.TestMessage();

      m_TxtProgress.text = progress;
    }
  }
  public void OnBtnClaim(Interaction eventData)
  {
    // Uses the sponsor from the last Initialise.
    Claim(m_Sponsor);
  }
}
