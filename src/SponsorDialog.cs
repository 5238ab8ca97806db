/*
 * A dialog of sponsor quests. Start syncs the day from the server and then fills the list. Claim
 * and swap requests come back from the tile panel through delegates, change the fighter's sponsor
 * state, try to add a replacement sponsor and redraw. A loading view covers the list until the
 * first fill, and an empty view shows when no sponsor is active.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class SponsorDialog : Dialog
{
  SponsorTilePanel m_Sponsors;
  Transform m_Empty;

  Transform m_Loading;
  Text m_TxtLoading;

  public event Action OnClaim = delegate { };

  protected override void Awake()
  {
    base.Awake();

    m_Sponsors = m_Transform.GetComponentInChildren<SponsorTilePanel>();
    m_Sponsors.Selected += OnSponsorSelected;
    // Tiles call back into this dialog for swap and claim rather than raising events.
    m_Sponsors.Swap = OnSwap;
    m_Sponsors.Claim = Claim;

    m_Empty = m_Transform.FindChild("Empty");
    m_Loading = m_Transform.FindChild("Loading");
    m_TxtLoading = m_Loading.FindComponent<Text>("Txt");

    m_Empty.SetActive(false);
  }

  protected override void Start()
  {
    base.Start();
    Singleton<MMAFAnalytics>.Instance.Button("quest:opened");

    CheckForNewDay();
  }

  // * Beginning * //

  void CheckForNewDay()
  {
    m_Empty.SetActive(false);
    m_Loading.SetActive(true);

    // On success the server day is stored before the list is built. On failure the loader message
    // is shown and the list is still built after WaitFor(2).
    MonoSingleton<Kimura>.Instance.GetDay(delegate (int day)
    {
      GameState.User.SetDay(day);
      BeginPanel();
    },
    delegate
    {
      m_TxtLoading.text = Kimura.Message;

      this.WaitFor(2, BeginPanel);
    });

    m_TxtLoading.text = Kimura.Message;
  }
  void BeginPanel()
  {
    var tries = 1;
    // When the FirstTime flag is false, ClaimedFirst is called and three additions are attempted
    // with first set, which bypasses the HasNew check; otherwise one fresh addition is attempted.
    if (!GameState.Fighter.Sponsors.FirstTime)
    {
      tries = 3;
      GameState.Fighter.Sponsors.ClaimedFirst();
    }

    for (int i = 0; i < tries; i++)
    {
      GetNewSponsor(true, tries == 3);
    }

    RefreshPanel(TransitionDirection.Forward);
  }

  // * Update * //

  void Update()
  {
  }

  public void RefreshPanel(TransitionDirection direction)
  {
    m_Loading.SetActive(false);

    var sponsors = Singleton<Data>.Instance.Sponsor.GetActive();
    m_Sponsors.Populate(sponsors, direction);

    // The empty view shows exactly when the active list has no entries.
    m_Empty.SetActive(sponsors.Count == 0);
  }

  void OnSponsorSelected(SponsorTile tile)
  {
  }

  void OnSwap(SponsorState state)
  {
    Singleton<MMAFAnalytics>.Instance.Quest("skipped:" + state.Id);

    GameState.Fighter.Sponsors.Swap(state);
    // A swap replacement uses fresh = false, so it is added even when a new sponsor already
    // exists.
    GetNewSponsor(false);

    RefreshPanel(TransitionDirection.Forward);
  }

  void GetNewSponsor(bool fresh, bool first = false)
  {
    if (GameState.Fighter.Sponsors.AllowMore)
    {
      // Nothing is added once AllowMore is false. A fresh, non-first request is also skipped while
      // a new sponsor already exists.
      if (!GameState.Fighter.Sponsors.HasNew || !fresh || first)
      {
        var sponsor = Singleton<Data>.Instance.Sponsor.GetNewSponsor();
        if (sponsor != null)
        {
          Singleton<MMAFAnalytics>.Instance.Quest("start:" + sponsor.Id);
          GameState.Fighter.Sponsors.Add(sponsor, fresh);

          // Each added sponsor is logged and saved to the server straight away.
          GameState.SaveToServer();
        }
        else
        {
          Debug.Log("No Sponsors");
        }
      }
    }
  }

  void Claim(Sponsor sponsor)
  {
    sponsor.Claim();
    // Analytics records the first reward's value read as an int, so a claimed sponsor needs at
    // least one reward.
    Singleton<MMAFAnalytics>.Instance.Quest("claimed:" + sponsor.Id, sponsor.Rewards[0].GetReward<int>());

    GameState.Fighter.Sponsors.Complete(sponsor.Id);

    GetNewSponsor(true);
    RefreshPanel(TransitionDirection.Forward);

    // Listeners are told after the panel has been redrawn.
    OnClaim.AttemptInvoke();
  }
}
