/*
 * Fills a two-sided pre-fight info panel with each fighter's location, win–loss record, debut date
 * and style. Awake builds one side helper for each side, and each helper finds its four texts at
 * paths such as "Location/TxtLeft", so Initialise must run after Awake. Before anything is shown,
 * Initialise may invent data. A non-PvP opponent with an empty record gets a random record scaled
 * to the player's level. A missing debut is set to a date before the player's own debut.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CombatInfoPanel : MonoBehaviour
{
    CombatInfoSide m_Right;
    CombatInfoSide m_Left;

    void Awake()
    {
        m_Right = new CombatInfoSide(transform, "Right");
        m_Left = new CombatInfoSide(transform, "Left");
    }

    public void Initialise(FighterProfile left, FighterProfile right)
    {
        m_Right.Initialise(right);
        m_Left.Initialise(left);
    }

    private class CombatInfoSide
    {
        private Text m_TxtLocation;
        private Text m_TxtRecord;
        private Text m_TxtDebut;
        private Text m_TxtStyle;

        public CombatInfoSide(Transform root, string side)
        {
            m_TxtLocation = root.FindComponent<Text>("Location/Txt" + side);
            m_TxtRecord = root.FindComponent<Text>("Record/Txt" + side);
            m_TxtDebut = root.FindComponent<Text>("Debut/Txt" + side);
            m_TxtStyle = root.FindComponent<Text>("Style/Txt" + side);
        }

        public void Initialise(FighterProfile profile)
        {
            if (CombatInfo.Instance.Match.Type != MatchType.PvP)
            {
                // Only a 0–0 record on someone other than the player is generated. Once wins and
                // losses are set, this test stops matching, so the record is written once and then
                // reused.
                if (profile.State.Wins == 0 && profile.State.Losses == 0 && profile != GameState.Fighter)
                {
                    // For example, at player level 5, wins become 5 plus GetRandom(4, 11) and
                    // losses become 5 plus GetRandom(4, 6), so the generated record rises with the
                    // player's level.
                    profile.State.SetWins(GameState.Fighter.State.Level + Utilities.GetRandom(4, 11));
                    profile.State.SetLosses(GameState.Fighter.State.Level + Utilities.GetRandom(4, 6));
                }
            }

            if (!profile.State.Debut.HasValue)
            {
                if (profile != GameState.Fighter)
                {
                    Debug.LogError("Profile: " + profile.Id + " has a null debut.\n");
                    // The player's own debut must already be set. It is read with .Value here and
                    // again when the date is shown, and a player profile with no debut is not
                    // filled in.
                    profile.State.SetDebut(GameState.Fighter.State.Debut.Value.Subtract(TimeSpan.FromDays(Utilities.GetRandom(7, 21))));
                }
            }

            string losses = profile.State.Losses.ToString();
            string wins = profile.State.Wins.ToString();
            Location location = profile.State.Location;
            if (location == null)
            {
                // The fallback location is picked at random from the team's locations each time
                // and is not stored, so it can differ between views.
                location = profile.Team.CurrentTeam.AllLocations.GetRandom();
            }
            m_TxtLocation.text = location.Name;
            m_TxtRecord.text = wins + " - " + losses;
            m_TxtDebut.text = profile.State.Debut.Value.ToShortDateString();
            m_TxtStyle.text = profile.GetDisciplineStyle();
        }
    }
}
