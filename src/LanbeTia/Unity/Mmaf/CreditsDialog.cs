/*
 * Runs a scrolling credits roll over a rendered dancing character. Awake finds the render image
 * and the credits container and spawns the character. Start dresses the character with input
 * blocked, builds one text block per credits key, and tweens the container over a time scaled by
 * its height. When the tween ends or the stop button is pressed, OnStopCredits resets the
 * container, destroys the text blocks and closes, and Close switches the music back to the gym
 * track.
 */
using LanbeTia.Unity.Mmaf;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class CreditsDialog : Dialog
    {
        #region Private Fields

        private const string CreditsBaseKey = "credits-";
        private const float CreditsSpeed = 64;
        private DancingController m_Controller;
        private RawImage m_ImgRender;
        private RectTransform m_RectCredits;
        private List<Text> m_TxtCredits;
        private GameObject m_TxtClone;

        #endregion Private Fields

        #region Static Fields
        /// <summary>
        /// Suffixes for CreditsBaseKey, so the keys read are credits-staff, credits-thanks and
        /// credits-sponsors, laid out top to bottom in this order.
        /// </summary>
        private static readonly List<string> CreditsKeys = new List<string> { "staff", "thanks", "sponsors" };
        #endregion Static Fields

        #region Protected Methods

        /// <summary>
        /// Unity awake method. Inherit from CanvasSingleton if being used on a singleton class.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            m_ImgRender = m_Transform.FindComponent<RawImage>("ImgRender");
            m_RectCredits = m_Transform.FindRect("Text");
            m_TxtClone = m_RectCredits.FindGameObject("TxtClone");
            m_TxtCredits = new List<Text>();

            SpawnFighter();
        }

        /// <summary>
        /// Start is called just before any of the
        /// Update methods is called the first time.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            // Input stays off until the equipment callback runs, so no button can be pressed while
            // the character is still being dressed.
            PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
            m_Controller.SetEquipment(GameState.Fighter.Customisation, () =>
            {
                PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
            });

            m_TxtCredits = CreateCreditsText();
            // Read only after CreateCreditsText, which sets the container height to the total of
            // all blocks and gaps.
            float height = m_RectCredits.rect.height;
            // Duration is the height at 64 units per second, never under 2 seconds: a height of
            // 1280 gives 20 seconds, and a height of 64 gives 1, which is raised to 2.
            MoveTween tween = m_RectCredits.Create<MoveTween>(MathsExtensions.Max(height / CreditsSpeed, 2f), OnStopCredits);
            tween.Initialise(null, height, null, MoveType.Anchor);

            PrefabSingleton<MusicMan>.Instance.Credits();
        }

        #endregion Protected Methods

        #region Private Methods

        private List<Text> CreateCreditsText()
        {
            // The template is active only while the clones are made and measured, then hidden
            // again so it never shows in the roll.
            m_TxtClone.SetActive(true);
            float y = 0;
            List<Text> list = new List<Text>();

            for (int i = 0; i < CreditsKeys.Count; i++)
            {
                Text text = Utilities.Clone<Text>(m_TxtClone);
                text.LocaliseText(CreditsBaseKey + CreditsKeys[i]);
                text.name = "Txt" + (i + 1);

                RectTransform rect = text.rectTransform;
                rect.SetParent(m_RectCredits, false);
                rect.SetAnchorPos(null, -y);
                rect.SetHeight(text.preferredHeight);

                // Each block is followed by a 100 unit gap: blocks 300, 200 and 150 high sit at y
                // 0, -400 and -700, and the container ends up 950 high.
                y += text.preferredHeight + 100;
                list.Add(text);
            }

            m_RectCredits.SetHeight(y);
            m_TxtClone.SetActive(false);
            return list;
        }

        private void SpawnFighter()
        {
            // Fills m_Controller by reference, which Start needs for SetEquipment; the Closed
            // handler removes the character when the dialog closes.
            RenderCharacter character = CharacterRenderer.Create(CharacterType.DancingMan, m_ImgRender, ref m_Controller);
            Closed += () =>
            {
                CharacterRenderer.DestroyCharacter(character);
            };
        }

        #endregion Private Methods

        #region Event Handlers

        /// <summary>
        /// Cancel the credits roll
        /// </summary>
        /// <param name="eventData">Event data.</param>
        public void OnBtnStopCredits(Interaction eventData)
        {                          
            OnStopCredits();
        }

        private void OnStopCredits()
        {
            // Tweens are stopped first so the move tween cannot overwrite the position that is
            // then set to minus the root height.
            m_RectCredits.StopAllTweens();
            Vector2 pos = m_RectCredits.anchoredPosition;
            pos.y = -m_RectRoot.rect.height;
            m_RectCredits.anchoredPosition = pos;

            m_TxtCredits.ForEach(t => UnityEngine.Object.Destroy(t));
            m_TxtCredits = new List<Text>();
            Close();
        }

        /// <summary>
        /// Restores the gym music and closes the dialog.
        /// </summary>
        public override void Close()
        {
            PrefabSingleton<MusicMan>.Instance.Gym();
            base.Close();
        }

        #endregion Event Handlers
    }
}
