/*
 * Describes a tournament opponent and builds a playable fighter from it. CreateProfile starts from
 * a temporary profile and sets its id, nickname, team, level and location. It then gives the
 * fighter a black belt and every skill in each of its disciplines, removes the excluded skill ids,
 * and loads the remaining skills into the active deck. Finally it randomises the fighter's
 * equipment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;
using Random = UnityEngine.Random;

[Serializable]
public class TournamentFighter : GameData
{
    [SerializeField]
    private int m_Level;
    [SerializeField]
    private List<Discipline> m_Disciplines;
    [SerializeField]
    private List<string> m_Exclude;
    [SerializeField]
    private string m_Location;
    [SerializeField]
    private AiType m_AiType;
    [SerializeField]
    private string m_AiStyle;
    [SerializeField]
    private string m_Nickname;
    [SerializeField]
    private string m_Team;

    public string Style
    {
        get
        {
            return m_AiStyle;
        }
    }
    public AiType Ai
    {
        get
        {
            return m_AiType;
        }
    }
    public FighterProfile CreateProfile()
    {
        var profile = UserProfile.Temp(1, "Temp User");
        var fighter = profile.ActiveFighter;

        fighter.State.Id = m_Id;
        // The nickname and team ids are resolved through Data.Instance, so Data must be
        // initialised before this runs.
        fighter.Nickname.SetCurrent(Data.Instance.Fighter.GetNickname(m_Nickname));
        fighter.State.SetDebut();

        var team = Data.Instance.Teams.GetTeam(m_Team);

        fighter.Team.SetTeam(team);
        fighter.State.SetLocation(team.AllLocations.GetRandom());

        fighter.State.ForceLevel(m_Level);
        fighter.State.SetLocation(m_Location);

        var skills = new List<Skill>();

        fighter.State.SetDisciplines(m_Disciplines);

        // Each discipline adds all its skills and sets a black belt. The belt colour is set to
        // black once per discipline.
        m_Disciplines.ForEach(obj =>
        {
            skills.AddRange(Data.Instance.Skills.GetSkills(obj));
            fighter.Training.SetBelt(obj, DisciplineBelt.Black, true);
            fighter.Customisation.SetBeltColour(DisciplineBelt.Black);
        });

        // Exclusions match on skill id, which is the move id.
        skills.RemoveAll(s => m_Exclude.Contains(s.Id));

        var deck = fighter.Decks.Active;
        // The deck is filled first and then passed to UpdateDeck.
        deck.SetSkills(skills);
        fighter.Decks.UpdateDeck(deck);

        FighterEquipper.Randomise(fighter, true);

        return fighter;
    }
}   
