/*
 * Shows location, win-loss record, debut date and style for two fighters side by side, with one
 * CombatInfoSide per side. Before display it fills in missing data on non-player profiles, writing
 * a generated record and debut back into their state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
  public class CombatInfoPanel : MonoBehaviour
  {
    private class CombatInfoSide
    {
      private Text m_TxtLocation;
      private Text m_TxtRecord;
      private Text m_TxtDebut;
      private Text m_TxtStyle;

      /// <summary>
      /// The side name picks the child texts, e.g. "Right" finds "Location/TxtRight".
      /// </summary>
      public CombatInfoSide(Transform root, string side)
      {
        m_TxtLocation = root.FindComponent<Text>("Location/Txt" + side);
        m_TxtRecord = root.FindComponent<Text>("Record/Txt" + side);
        m_TxtDebut = root.FindComponent<Text>("Debut/Txt" + side);
        m_TxtStyle = root.FindComponent<Text>("Style/Txt" + side);
      }

      public void Initialise(FighterProfile profile)
      {
        if (Singleton<CombatInfo>.Instance.Match.Type != MatchType.PvP)
        {
          // Outside PvP, a non-player profile with a 0-0 record gets a record derived from the
          // player's level: at level 10, wins are 10 plus GetRandom(4, 11).
          if (profile.State.Wins == 0 && profile.State.Losses == 0 && profile != GameState.Fighter)
          {
            profile.State.SetWins(GameState.Fighter.State.Level + Utilities.GetRandom(4, 11));
            profile.State.SetLosses(GameState.Fighter.State.Level + Utilities.GetRandom(4, 6));
          }
        }

        if (profile.State.Debut == default(DateTime) && profile != GameState.Fighter)
        {
          Debug.LogError("Profile: " + profile.Id + " has a null debut.\n");
          // The debut is placed GetRandom(7, 21) days before the player's debut.
          profile.State.SetDebut(GameState.Fighter.State.Debut.Subtract(TimeSpan.FromDays(Utilities.GetRandom(7, 21))));
        }

        string losses = profile.State.Losses.ToString();
        string wins = profile.State.Wins.ToString();
        // The fallback location is picked again on each call and is not stored.
        Location location = profile.State.Location ?? profile.Team.CurrentTeam.AllLocations.GetRandom();
        m_TxtLocation.text = location.Name;
        m_TxtRecord.text = wins + " - " + losses;
        m_TxtDebut.text = profile.State.Debut.ToShortDateString();
        m_TxtStyle.text = profile.GetDisciplineStyle();
      }
    }

    private CombatInfoSide m_Right;
    private CombatInfoSide m_Left;

    private void Awake()
    {
      m_Right = new CombatInfoSide(transform, "Right");
      m_Left = new CombatInfoSide(transform, "Left");
    }

    public void Initialise(FighterProfile left, FighterProfile right)
    {
      m_Right.Initialise(right);
      m_Left.Initialise(left);
    }
  }
}
