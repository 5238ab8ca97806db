/*
 * Holds a premade fighter look and identity as string ids: nickname, team, skin, body, head, hair,
 * beard and clothing. Each Link method resolves its ids against a catalog list and stores the
 * result in a property with a private setter. Until the matching Link method runs, those
 * properties stay null.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class FighterPreset {

    #region Serialised Field

    [SerializeField]
    private string m_Nickname;
    [SerializeField]
    private string m_Team;

    [SerializeField]
    private string m_Skin;
    [SerializeField]
    private string m_Body;
    [SerializeField]
    private string m_Head;
    [SerializeField]
    private string m_Hair;
    [SerializeField]
    private string m_Beard;

    [SerializeField]
    private string m_Top;
    [SerializeField]
    private string m_Bottoms;
    [SerializeField]
    private string m_Gloves;

    #endregion

    #region Public Properties

    public FighterNickname Nickname {
        get; private set;
    }

    public Team Team{
        get; private set;
    }

    public BrowseableVariant Skin {
        get; private set;
    }

    public BodyType Body {
        get; private set;
    }

    public HeadType Head {
        get; private set;
    }

    public BrowseableVariant Hair {
        get; private set;
    }

    public BrowseableVariant Beard {
        get; private set;
    }

    public BrowseableVariant Top {
        get; private set;
    }

    public BrowseableVariant Bottoms {
        get; private set;
    }

    public BrowseableVariant Gloves {
        get; private set;
    }

    #endregion

    #region Editor Public Methods

    public void LinkNickname (List<FighterNickname> nicknames) {

        Nickname = nicknames.FindById(m_Nickname);
    }

    public void LinkTeam (List<Team> teams) {

        Team = teams.FindById(m_Team);
    }

    public void LinkSkin (List<SkinColour> skins) {

        // Finds the skin colour that contains this variation, then returns the variation itself
        // rather than the colour.
        var skinColour = skins.Find(s => s.ContainsVariation(m_Skin));
        Skin = skinColour.GetVariant(m_Skin);
    }

    public void LinkBody (List<BodyType> bodies) {

        // Heads are collected from every body before the lookup. The head id is therefore matched
        // across all bodies, not only the chosen one.
        var heads = bodies.Extract(b => b.Heads).Flatten();

        Body = bodies.FindById(m_Body);
        Head = heads.FindById(m_Head);
    }

    public void LinkEquipment (List<EquipmentProduct> equipment) {

        // Each slot is resolved on its own, so one missing id leaves just that slot null.
        Hair = Find(equipment, m_Hair);
        Beard = Find(equipment, m_Beard);

        Top = Find(equipment, m_Top);
        Bottoms = Find(equipment, m_Bottoms);
        Gloves = Find(equipment, m_Gloves);
    }

    /// <summary>
    /// Returns the variant from the first product that contains the id, or null when no product
    /// contains it.
    /// </summary>
    BrowseableVariant Find (List<EquipmentProduct> equipment, string id) {

        foreach (var item in equipment) {

            if (item.ContainsVariation(id)) {
                return item.GetVariant(id);
            }
        }

        return null;
    }

    #endregion
}
