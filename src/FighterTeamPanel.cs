/*
 * Shows the fighter's current team (its icon, main location name and team name) and turns a press
 * of its switch button into the SwitchTeam event. Awake finds the display elements by child path,
 * and Initialise must follow it to fill them from a Team.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

public class FighterTeamPanel : HudPanel
{
    public event Action SwitchTeam = () => { };

    private Image m_ImgIcon;
    private Text m_TxtLocation;
    private Text m_TxtName;
    #region AWAKE METHODS ---------------------------------------------------------------------------------------------

    protected override void Awake()
    {
        base.Awake();

        m_ImgIcon = m_Transform.FindComponent<Image>("ImgIcon");
        m_TxtLocation = m_Transform.FindComponent<Text>("TxtLocation");
        m_TxtName = m_Transform.FindComponent<Text>("TxtName");
    }
    #endregion ------------------------------------------------------------------------------------------ AWAKE METHODS

    #region INITIALISE METHODS ----------------------------------------------------------------------------------------
    
    public void Initialise(Team team)
    {
        m_ImgIcon.LoadAndApplyIcon(team.SpriteId, team.LoadSmallImage);
        m_TxtLocation.text = team.MainLocation.Name;
        m_TxtName.text = team.Name;
    }
    #endregion -------------------------------------------------------------------------------------- INITIALISE METHODS

    /// <summary>
    /// SwitchTeam defaults to an empty handler, so pressing the button does nothing harmful when
    /// nobody listens.
    /// </summary>
    public void OnBtnSwitch(Interaction eventData)
    {
        SwitchTeam();
    }
}
