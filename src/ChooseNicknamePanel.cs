/*
 * Fighter-creation step for picking a nickname from the starting set. Awake loads that set and
 * picks a random default. Initialise grants the profile every starting nickname and, if the
 * profile's current id is among them, uses that name instead of the random one. Show builds the
 * tiles with no highlights and selects the current name. Each selection writes the name to the
 * profile and the info panel through OnNicknameUpdated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChooseNicknamePanel : FighterCreationPanel
{
    private List<FighterNickname> m_Nicknames;
    private FighterNickname m_CurrentName;

    private NicknameInfoPanel m_InfoPanel;
    private NicknameTilePanel m_Panel;
    
    protected override void Awake()
    {
        base.Awake();
        m_Nicknames = Data.Instance.Fighter.StartingNicknames;
        m_Panel = m_Transform.GetComponentInChildren<NicknameTilePanel>();
        m_Panel.Selected += OnNicknameSelected;

        m_InfoPanel = GetComponentInChildren<NicknameInfoPanel>();
        m_CurrentName = m_Nicknames.GetRandom();
    }

    public override void Initialise(FighterProfile profile)
    {
        base.Initialise(profile);
        m_Nicknames.ForEach(n => profile.Nickname.OwnNickname(n.Id));
        var currentName = profile.Nickname.CurrentId;
        var name = m_Nicknames.FindById(currentName);
        if (name != null)
        {
            m_CurrentName = name;
        }
    }

    public override void Show(TransitionDirection direction, Action callback)
    {
        var task = new Task(2, callback);

        base.Show(direction, task.Increment);
        m_Panel.Populate(m_Nicknames, direction, task.Increment);
        // An empty list leaves no tile highlighted.
        m_Panel.SetHighlighted(new List<string>());
        
        m_Panel.SetSelected(m_CurrentName.Id);
        m_Fighter.CrossArms();

        OnNicknameUpdated();
    }

    private void OnNicknameSelected(NicknameTile tile)
    {
        m_CurrentName = tile.Item;
        m_Panel.SetSelected(m_CurrentName.Id);
        OnNicknameUpdated();
    }

    private void OnNicknameUpdated()
    {
        m_Profile.Nickname.SetCurrent(m_CurrentName);
        m_InfoPanel.Initialise(m_CurrentName);
    }
}
