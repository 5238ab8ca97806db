using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the fighter's skill cards and the weakness popout.
/// </summary>
public class FighterPanel : MonoBehaviour
{
    #region Private
    private const float VignetteAlpha = 0.5f;

    /// <summary>
    /// Displays the available skills for the user.
    /// </summary>
    private List<CombatSkillItem> m_SkillSlots;
    /// <summary>
    /// Where the weakness panel is relative to the user.
    /// </summary>
    private RectTransform m_WeaknessPopout;
    #endregion

    public List<CombatSkillItem> SkillSlots { get { return m_SkillSlots; } }
    public CombatStatusPanel Profile { get; private set; }

    private void Awake()
    {
        // Get all the skill item instances.
        List<RectTransform> slots = transform.FindComponents<RectTransform>("Skills");
        // One card per "Skills" slot. Slot order matches CombatSkill.Index.
        m_SkillSlots = slots.Extract(s => s.GetComponentInChildren<CombatSkillItem>());

        Profile = transform.GetComponentInChildren<CombatStatusPanel>();
        m_WeaknessPopout = transform.FindRect("Profile/Weaknesses/Popout");
    }

    /// <summary>
    /// Changes animation states.
    /// </summary>
    /// <param name="state"></param>
    public void SetState(Category state)
    {
    }

    /// <summary>
    /// Retrieves the skill item from its index.
    /// </summary>
    /// <param name="skill"></param>
    /// <returns></returns>
    public CombatSkillItem GetSkillItem(CombatSkill skill)
    {
        CombatSkillItem item = null;

        if(skill != null)
        {
            int index = skill.Index;
            // Index must lie within the slot count or this throws.
            item = m_SkillSlots[index];
        }

        return item;
    }

    /// <summary>
    /// Sets up the slots that are responsible for handling the skill moves.
    /// </summary>
    /// <param name="skills"></param>
    public void InitialiseSkills(List<Skill> skills, List<Skill> feint, Action callback)
    {
        if(skills == null)
        {
            return;
        }

        DisableAllHighlights();
        ToggleSkills(false);

        for (int i = 0; i < skills.Count; i++)
        {
            // Skills sharing a move id get numbered suffixes, e.g. two moves with id "x" become
            // "x-1" and "x-2".
            List<Skill> dupes = skills.FindAll(s => s.Move.Id == skills[i].Move.Id);
            
            // potentially give them a "A" "B" when it's against yourself.
            for (int l = 0; l < dupes.Count; l++)
            {
                // Ids that already contain a dash are skipped, so repeated calls don't append a
                // second suffix.
                if (!dupes[l].Move.Id.Contains("-"))
                {
                    dupes[l].Move.UpdateId("-" + (l + 1));
                }
            }
        }

        // The callback fires once each of the skills.Count initialised slots reports loaded.
        // Unused slots don't count.
        Task loader = new Task(skills.Count, callback);
        for (int i = 0; i < m_SkillSlots.Count; i++)
        {
            // Every slot is re-enabled here. Slots without a skill then show the stunned state.
            m_SkillSlots[i].SetActive(true);
            if (i < skills.Count)
            {
                // Update the slot based on the skill there.
                m_SkillSlots[i].Initialise(skills[i], loader.Increment);

                if(skills[i].Secondary.Attribute != SecondaryType.None)
                {
                    if(skills[i].Secondary.Attribute == SecondaryType.Feint)
                    {
                        // check if it's a left or right card.
                        if (m_SkillSlots[i].CompareTag("RightCard"))
                        {
                            // feint is indexed by slot, so it must be at least as long as skills
                            // wherever a feint occurs.
                            m_SkillSlots[i].UpdateDisplay(true, feint[i], null);
                        }
                        else
                        {
                            m_SkillSlots[i].UpdateFeintText(feint[i]);
                        }
                    }
                }
            }
            else
            {
                // Default skill display.
                m_SkillSlots[i].EnableStunned();
            }
        }
    }

    /// <summary>
    /// Updates the skill panel with the guardian skill details.
    /// </summary>
    /// <param name="skill"></param>
    public void UpdateSkillInfo(CombatSkill skill)
    {
        m_SkillSlots[skill.Index].ToggleSelected(true, true);
        m_SkillSlots[skill.Index].Initialise(skill.Skill, null);

        if (skill.Skill.HasActiveSecondary())
        {
            SecondaryEffect s = skill.Skill.Secondary;
            // Only these three secondary types get the long perk effect and shake.
            if (s.Attribute == SecondaryType.Critical || s.Attribute == SecondaryType.Transition || s.Attribute == SecondaryType.Feint)
            {
                m_SkillSlots[skill.Index].PlayFx(CardFx.PerkEffectLong);
                m_SkillSlots[skill.Index].gameObject.Shake(10, ObjectShake.Type.Horizontal);
            }
        }
    }

    public void DisableAllHighlights()
    {
        m_SkillSlots.ForEach(obj => obj.ToggleSelected(false, true));
    }

    /// <summary>
    /// Updates the HUD to reflect the user's current info.
    /// </summary>
    public void UpdateHud(int health, TurnTracker tracker)
    {
        Profile.UpdateHealth(health, false);

        int stamina = tracker.RemainingStamina;

        Profile.UpdateStamina(stamina, false);
    }

    /// <summary>
    /// Makes sure that they are not over their expended stamina.
    /// </summary>
    /// <param name="tracker"></param>
    /// <param name="disable"></param>
    public void CheckSkillAvailability(TurnTracker tracker, bool disable)
    {
        for (int i = 0; i < m_SkillSlots.Count; i++)
        {
            // Each pass re-enables every card before disabling, so no disable from a previous
            // check lingers.
            m_SkillSlots[i].Toggle(true, true);
            // Selected cards stay usable even when stamina is short, and so do all cards when
            // disable is false.
            if (!m_SkillSlots[i].IsSelected && disable && tracker.RemainingStamina < m_SkillSlots[i].Skill.Stamina)
            {
                m_SkillSlots[i].Toggle(false, true);
            }
        }
    }

    /// <summary>
    /// Returns all of the skills to their base position.
    /// </summary>
    public void MoveSkillsToStart()
    {
        for (int i = 0; i < m_SkillSlots.Count; i++)
        {
            m_SkillSlots[i].ResetToStart();
        }
    }

    /// <summary>
    /// Moves skills out of the screen.
    /// </summary>
    /// <param name="instant"></param>
    /// <param name="onlyInactive"></param>
    public void MoveSkillsOffscreen(bool instant, bool onlyInactive)
    {
        for(int i = 0; i < m_SkillSlots.Count; i++)
        {
            if (onlyInactive)
            {
                if (!m_SkillSlots[i].IsSelected)
                    m_SkillSlots[i].Hide(instant);
            }
            else
                m_SkillSlots[i].Hide(instant);
        }
    }

    /// <summary>
    /// Returns all of the skills to their base colours.
    /// </summary>
    public void ResetMoves()
    {
        for(int i = 0; i < m_SkillSlots.Count; i++)
        {
            m_SkillSlots[i].ResetCard();
        }        
    }

    /// <summary>
    /// Highlights a skill slot based on the position.
    /// </summary>
    public void HighlightSkill(int index, bool withFx = true)
    {
        m_SkillSlots[index].ToggleSelected(true, withFx);
    }

    /// <summary>
    /// Called to disable the skill panel while moves are decided.
    /// </summary>
    /// <param name="state"></param>
    public void ToggleSkills(bool state)
    {
        m_SkillSlots.ForEach(obj => obj.ToggleInteractable(state));
    }

    /// <summary>
    /// Called when the user presses the weakness button.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnWeaknessLongBegin(Interaction eventData)
    {
        // The popout only appears if the profile has an active weakness.
        if (Profile.HasActiveWeakness())
        {
            m_WeaknessPopout.SetActive(true);
        }
        else
        {
            m_WeaknessPopout.SetActive(false);
        }
    }

    /// <summary>
    /// Called when the user removes their finger from the weakness button.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnWeaknessLongEnd(Interaction eventData)
    {
        m_WeaknessPopout.SetActive(false);
    }
}
