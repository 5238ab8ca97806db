/*
 * Shows a skill as a non-interactive tile, or a Mystery placeholder when toggled off, and plays a
 * wiggle animation on request.
 */
using System;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Skill preview item for the move creator.
    /// </summary>
    public class SkillPreviewItem : MonoBehaviour
    {
        private AnimationPlayer m_Animation;

        private RectTransform m_Mystery;
        private SkillTile m_SkillTile;

        private void Awake()
        {
            m_Animation = GetComponent<AnimationPlayer>();

            m_SkillTile = transform.FindComponent<SkillTile>("SkillTile");
            m_Mystery = transform.FindRect("Mystery");
        }

        public void Initialise(Skill skill, Action callback)
        {
            if (m_SkillTile != null)
            {
                // The handler is set first so it is already in place when the tile's icon load
                // reports completion.
                m_SkillTile.SetLoadingCompleteHandler(callback);
                m_SkillTile.Initialise(skill, 0);
                m_SkillTile.ToggleInteractable(false);
            }
            else
            {
                // Without a tile, the callback runs at once so that a caller waiting on it still
                // continues.
                callback.AttemptInvoke();
            }
        }

        public void Toggle(bool state)
        {
            // True shows the tile and hides the Mystery placeholder; false does the reverse.
            m_SkillTile.SetActive(state);

            if (m_Mystery != null)
            {
                m_Mystery.SetActive(!state);
            }
        }

        public void ToggleLocked(bool state)
        {
            m_SkillTile.ToggleLocked(state);
        }

        public void Wiggle(bool state)
        {
            if (state)
            {
                m_Animation.Play("Wiggle");
            }
            else
            {
                m_Animation.Play("Stop");
            }
        }
    }
}
