/*
 * Drives one tutorial narrative dialog. Initialise stores the Tutorial, sets up the speaker, shows
 * the first text page and, after the tutorial's delay, slides the dialog in. m_TextIndex selects
 * both the text page and its matching set of tutorial effects. Each close press moves to the next
 * page with a wipe animation, and the press on the last page really closes the dialog. Closing
 * stops voice audio and the current effects, and the Closed handler then asks for the tutorial's
 * hands.
 */
using LanbeTia.Unity.Mmaf;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class TutorialDialog : NarrativeDialog
    {
        #region Private Fields

        private Tutorial m_Tutorial;

        /// <summary>
        /// Index of the current text page, starting at 0; it also indexes FxInfo.Cycles, which may
        /// hold fewer entries than there are pages.
        /// </summary>
        private int m_TextIndex;

        #endregion Private Fields

        public Tutorial Data { get { return m_Tutorial; } }

        #region Protected Methods

        /// <summary>
        /// Unity awake method. Inherit from CanvasSingleton if being used on a singleton class.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            m_ImgOverlay.SetActive(false);
        }

        #endregion Protected Methods

        #region Public Methods

        /// <summary>
        /// Show the dialog and begin the flow of events
        /// </summary>
        public override void Begin()
        {
            base.Begin();
            PlayFx();
        }

        /// <summary>
        /// Closes the dialog, stopping any voice audio and tutorial effects.
        /// </summary>
        public override void Close()
        {
            base.Close();
            PrefabSingleton<Audio>.Instance.StopAllSounds(Audio.Type.Voice);
            StopFx();
        }

        public void Initialise(Tutorial tutorial, Action callback)
        {
            m_Tutorial = tutorial;
            // The callback runs either through the fighter set-up or straight away when the
            // tutorial has no fighter.
            SetFighter(callback);
            UpdateText();

            Closed += () =>
            {
                // Once the dialog has closed, each hand of this tutorial is requested from
                // TutorialManager by its id.
                m_Tutorial.Hands.ForEach(h => PrefabSingleton<TutorialManager>.Instance.Hand(h.Id));
            };

            UnityExtensions.WaitForReal(this, tutorial.Delay, () =>
            {
                // Villain tutorials slide in from the left, all others from the right.
                Show(m_Tutorial.IsVillain ? TransitionDirection.Left : TransitionDirection.Right);
            });
        }

        public List<string> GetHandIds()
        {
            return m_Tutorial.Hands.Extract(h => h.Id);
        }

        public void UpdateText(params object[] args)
        {
            ForceText(m_Tutorial.GetText(m_TextIndex, args));
        }
        #endregion Public Methods

        #region Private Methods

        private void SetFighter(Action callback)
        {
            FighterInfo info = m_Tutorial.GetFighter();
            if (info != null)
            {
                Initialise(info, callback);
            }
            else
            {
                string name = Singleton<Localiser>.Instance.Localise("dialog-tutorial-title");
                UpdateTitleText(name);
                callback.AttemptInvoke();
            }
        }

        private void PlayFx()
        {
            // Pages past the last effects cycle play no effects.
            if (m_TextIndex < m_Tutorial.FxInfo.Cycles.Count)
            {
                foreach (TutorialFx fx in m_Tutorial.FxInfo.Cycles[m_TextIndex].Fx)
                {
                    PrefabSingleton<TutorialManager>.Instance.PlayFx(fx);
                }
            }
        }

        private void StopFx()
        {
            if (m_TextIndex < m_Tutorial.FxInfo.Cycles.Count)
            {
                foreach (TutorialFx fx in m_Tutorial.FxInfo.Cycles[m_TextIndex].Fx)
                {
                    if (fx != null)
                    {
                        PrefabSingleton<TutorialManager>.Instance.StopFx(fx.Type);
                    }
                }
            }
        }

        private void CycleText()
        {
            // Effects of the old page stop before the index moves, since StopFx looks them up by
            // m_TextIndex.
            StopFx();
            m_TextIndex++;

            m_Animation.Play("Wipe" + m_Direction.ToString(), () =>
            {
                // Effects for the new page start only after the wipe animation has finished.
                PlayFx();
            });
        }

        #endregion Private Methods

        #region Event Handlers

        public void OnUpdateText()
        {
            UpdateText();
        }

        public override void OnBtnClose(Interaction eventData)
        {
            // With TextCount 3, presses at index 0 and 1 move to the next page, and the press at
            // index 2 closes the dialog.
            if (m_TextIndex < m_Tutorial.TextCount - 1)
            {
                CycleText();
            }
            else
            {
                TutorialStandalone standalone = m_Tutorial as TutorialStandalone;
                if (standalone != null)
                {
                    // Standalone tutorials advance the user's progress for their area before the
                    // dialog closes.
                    GameState.User.Tutorial.IncreaseStandaloneIndex(standalone.Area);
                }

                base.OnBtnClose(eventData);
            }
        }

        #endregion Event Handlers
    }
}
