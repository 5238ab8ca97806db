/*
 * Describes one fighter as serialized data that is later joined to the game's catalogs. Team,
 * skin, body, head, equipment and skills are stored as string ids; the Link methods resolve those
 * ids against lists passed in and cache the resulting objects in non-serialized fields. Until the
 * matching Link method has run, the object properties return null. Training progress is kept as a
 * map from discipline to belt, which the query methods read directly.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class FighterInfo : GameData {

    #region Serialised Field

    [SerializeField]
    private string m_FighterName;
    [SerializeField]
    private int m_Level;
    [SerializeField]
    private int m_Wins;
    [SerializeField]
    private int m_Losses;

    [SerializeField]
    private string m_LocationId;
    [SerializeField]
    private long m_Debut;

    [SerializeField]
    private List<Discipline> m_Disciplines;

    [SerializeField]
    private string m_TeamId;
    [SerializeField]
    private List<string> m_EquipmentIds;

    [SerializeField]
    private string m_SkinId;

    [SerializeField]
    private string m_BodyId;
    [SerializeField]
    private string m_HeadId;

    [SerializeField]
    private DisciplineLevel m_DisciplineLevels;

    [SerializeField]
    private List<string> m_SkillIds;

    #endregion

    #region Non-serialised Field

    /// <summary>
    /// Filled only by the Link methods; these fields are not serialized, so they start empty after
    /// every load.
    /// </summary>
    [NonSerialized]
    private Team m_Team;
    [NonSerialized]
    private List<BrowseableVariant> m_Equipment;

    [NonSerialized]
    private BrowseableVariant m_Skin;

    [NonSerialized]
    private BodyType m_Body;
    [NonSerialized]
    private HeadType m_Head;

    [NonSerialized]
    private List<Skill> m_Skills;

    #endregion

    #region Public Properties

    public override string Name {
        get {
            return m_FighterName;
        }
    }

    public int Level {
        get {
            return m_Level;
        }
    }

    public int Wins {
        get {
            return m_Wins;
        }
    }

    public int Losses {
        get {
            return m_Losses;
        }
    }

    public string Location {
        get {
            return m_LocationId;
        }
    }

    public long Debut {
        get {
            return m_Debut;
        }
    }

    /// <summary>
    /// List properties hand out the result of Clone rather than the stored field, so editing the
    /// returned list does not alter this fighter.
    /// </summary>
    public List<Discipline> Disciplines {
        get {
            return m_Disciplines.Clone();
        }
    }

    public Team Team {
        get {
            return m_Team;
        }
    }

    public List<BrowseableVariant> Equipment {
        get {
            return m_Equipment.Clone();
        }
    }

    public BrowseableVariant Skin {
        get {
            return m_Skin;
        }
    }

    public BodyType Body {
        get {
            return m_Body;
        }
    }

    public HeadType Head {
        get {
            return m_Head;
        }
    }

    public List<Skill> Skills {
        get {
            return m_Skills.Clone();
        }
    }

    #endregion

    #region Editor Public Methods

    /// <summary>
    /// Lists only the disciplines stored in the belt map, not every Discipline value.
    /// </summary>
    public List<Discipline> GetTrainingDisciplines () {

        return m_DisciplineLevels.Keys.ToList();
    }

    /// <summary>
    /// A discipline with no entry in the map reports DisciplineBelt.None rather than failing.
    /// </summary>
    public DisciplineBelt GetTrainingBelt (Discipline discipline) {

        if (m_DisciplineLevels.ContainsKey(discipline)) {
            return m_DisciplineLevels[discipline];
        }

        return DisciplineBelt.None;
    }

    /// <summary>
    /// Picks the belt with the largest integer value, so the enum must be ordered from lowest to
    /// highest belt. If the map is empty, Max throws because there is nothing to compare.
    /// </summary>
    public DisciplineBelt GetHighestBelt () {
        var belts = m_DisciplineLevels.Values.ToList();
        var max = belts.Max(b => (int)b);

        return (DisciplineBelt)max;
    }

    public void LinkSkills (List<Skill> skills) {
        m_Skills = m_SkillIds.Extract(id => skills.FindById(id));
    }

    public void LinkTeam (List<Team> teams) {

        m_Team = teams.FindById(m_TeamId);
    }

    public void LinkSkin (List<SkinColour> skins) {

        // First finds the skin colour that owns the variation id, then takes that variation from
        // it.
        m_Skin = skins.Find(s => s.ContainsVariation(m_SkinId)).GetVariant(m_SkinId);
    }

    public void LinkBody (List<BodyType> bodies) {

        // The head is looked up on the resolved body, so it must belong to this fighter's body,
        // and the body has to be found before the head can be.
        m_Body = bodies.FindById(m_BodyId);
        m_Head = m_Body.GetHead(m_HeadId);
    }

    public void LinkEquipment (List<EquipmentProduct> equipment) {

        m_Equipment = m_EquipmentIds.Extract(id => equipment.Find(p => p.ContainsVariation(id)).GetVariant(id));
    }

    #endregion

    /// <summary>
    /// A concrete, non-generic subclass of Map, used as the type of the serialized belt field.
    /// </summary>
    [Serializable]
    public class DisciplineLevel: Map<Discipline, DisciplineBelt> {

    }
}
