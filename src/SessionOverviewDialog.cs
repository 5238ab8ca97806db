/*
 * Fills a read-only preview of a training session. The session tile is made non-interactive with
 * its arrow and stars hidden, and each objective is numbered from 1. The background comes from the
 * tile's belt sprite, and the cost is shown with group separators. The title and subtitle are
 * localised and uppercased. Pressing primary re-enables the button after the base handling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SessionOverviewDialog : Dialog
{
    private List<TrainingObjectiveItem> m_Objectives;
    private TrainingSessionTile m_SessionTile;
    private Image m_ImgBg;
    private Text m_TxtCost;

    protected override void Awake()
    {
        base.Awake();

        // The primary button and its cost text are found under the parent transform, not inside
        // this dialog.
        m_BtnPrimary = m_Transform.parent.FindComponent<RectButton>("BtnPrimary");
        m_Objectives = m_Transform.FindComponents<TrainingObjectiveItem>("Objectives");
        m_SessionTile = GetComponentInChildren<TrainingSessionTile>();
        m_ImgBg = m_Transform.FindComponent<Image>("ImgBg");
        m_TxtCost = m_BtnPrimary.transform.FindComponent<Text>("TxtCost");
    }

    public void Initialise(TrainingSession session)
    {
        m_SessionTile.Initialise(session);
        m_SessionTile.ToggleInteractable(false);
        m_SessionTile.ToggleArrow(false);
        m_SessionTile.ToggleStars(false);

        // There must be at least as many objective items as session objectives; any extra items
        // are left as they were.
        for (int i = 0; i < session.Objectives.Count; i++)
        {
            m_Objectives[i].Initialise(session.Objectives[i], i + 1);
        }

        m_ImgBg.sprite = m_SessionTile.BeltSprite;
        // "N0" shows no decimals and uses the current culture's grouping, e.g. 12500 as "12,500"
        // where commas group.
        m_TxtCost.text = session.Cost.Price.ToString("N0");

        LocaliseText(m_TxtSubtitle, "subtitle", session.Rank.Name);
        LocaliseText(m_TxtTitle, "title", session.Discipline.Name);
    }

    public override void OnBtnPrimary(Interaction eventData)
    {
        base.OnBtnPrimary(eventData);
        eventData.Button.ToggleInteractable(true);
    }

    /// <summary>
    /// The key is the fixed prefix plus suffix, e.g. "dialog-session-overview-title". The args fill
    /// the localised text, which is then uppercased.
    /// </summary>
    private void LocaliseText(Text text, string suffix, params object[] args)
    {
        string key = "dialog-session-overview-" + suffix;
        text.LocaliseText(key, args);
        text.ToUpper();
    }
}
