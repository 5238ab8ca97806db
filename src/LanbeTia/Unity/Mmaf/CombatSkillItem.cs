/*
 * Shows one skill card in combat: the icon, frame, secondary attribute, target, stamina and value
 * of a Skill, with a popout of detail text kept in step. Tap and long-press handlers raise the
 * Selected, HeldDown and HeldUp events. Effects are played or stopped on every
 * PrefabEffectsContainer under the card by a name made of "FxCombat" plus a CombatCardFx value.
 * The card swaps between a normal button and a stunned button, fades through its CanvasGroup
 * alpha, and moves through its CombatObject. A feint display draws a skill without storing it as
 * Skill.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
	public class CombatSkillItem : MonoBehaviour
	{
        [SerializeField] private SecondarySprites     m_SecondarySprites;
        [SerializeField] private BodyPartSprites      m_TargetSprites;
	    /// <summary>
	    /// UpdateDisplay picks an overlay by skill level through WrapIndex, so levels past the end
	    /// of the list wrap back around to the start.
	    /// </summary>
	    [SerializeField] private List<Sprite>         m_OverlaySprites;

        /// <summary>
        /// Filled in Awake with every effect container under the card. PlayFx, StopFx and StopAllFx
        /// act on all of them.
        /// </summary>
        private List<PrefabEffectsContainer> m_Fx;

        // CachedComponents.
        private CombatObject m_CombatObject;

        private CombatSkillPopout       m_Popout;
        private List<GameObject>        m_SecondaryObjs;
        private GameObject              m_Disabled;
        private RectButton              m_BtnStunned;
        private RectButton              m_BtnCard;
        private CanvasGroup             m_Canvas;
        private SkillFrame              m_Frame;
        private Image                   m_ImgOverlay;
        private Image                   m_ImgSecondary;
        private Image                   m_ImgTarget;
        private Image                   m_ImgIcon;
        private Text                    m_TxtSecondary;
        private Text                    m_TxtStamina;
        private Text                    m_TxtValue;
        private Text                    m_TxtName;

        /// <summary>
        /// Each event starts with an empty handler, so raising it never needs a null check.
        /// </summary>
        public event Action<CombatSkillItem> Selected      = (CombatSkillItem arg) => { };
        public event Action<CombatSkillItem> HeldDown      = (CombatSkillItem arg) => { };
        public event Action<CombatSkillItem> HeldUp        = (CombatSkillItem arg) => { };

        /// <summary>
        /// Set by Toggle. OnTapEnd raises Selected only while this is true, but long presses are
        /// raised either way.
        /// </summary>
        private bool m_Available = true;

        public bool  IsSelected { get; private set; }
        public Skill Skill      { get; private set; }

    #region Methods

        private void Awake()
        {
            m_Fx            = GetComponentsInChildren<PrefabEffectsContainer>().ToList();
            m_Popout        = GetComponentInChildren<CombatSkillPopout>();
            m_CombatObject  = GetComponent<CombatObject>();
            m_Canvas        = GetComponent<CanvasGroup>();

            var pTransform  = transform.ToRect();
            var pButton     = pTransform.FindRect(name: "Button");
            var pDisabled   = pButton.FindRect(name: "Disabled");

            m_Disabled      = pDisabled.gameObject;
            m_BtnStunned    = pTransform.FindComponent<RectButton>("Stunned");
            m_BtnCard       = pButton.GetComponent<RectButton>();
            m_Frame         = pButton.FindComponent<SkillFrame>("Frame");
            m_ImgOverlay    = pDisabled.FindComponent<Image>("ImgBg");
            m_ImgSecondary  = pButton.FindComponent<Image>("ImgSecondary");
            m_ImgTarget     = pButton.FindComponent<Image>("ImgTarget");
            m_ImgIcon       = pButton.FindComponent<Image>("ImgIcon");
            m_TxtSecondary  = pButton.FindComponent<Text>("TxtSecondary");
            m_TxtStamina    = pButton.FindComponent<Text>("TxtStamina");
            m_TxtValue      = pButton.FindComponent<Text>("TxtValue");
            m_TxtName       = pButton.FindComponent<Text>("TxtName");

            // The secondary image and its text are grouped so UpdateDisplay can show or hide both
            // with one call.
            m_SecondaryObjs = new List<GameObject>
            {
                m_ImgSecondary.gameObject,
                m_TxtSecondary.gameObject
            };
        }

        private void Start()
        {
            m_Popout.SetActive(false);
            // The card starts with its popout hidden, no selection effect and the normal button
            // showing.
            ResetCard();
        }

        public void Initialise(Skill skill,
                               Action callback = null)
        {
            // Effects are stopped even when skill is null. In that case the display is left as it
            // was.
            StopAllFx();

            if (skill != null)
            {
                UpdateDisplay(false, skill, callback);
            }
        }

        public void UpdateFeintText(Skill skill)
        {
            m_Popout.UpdateFeintText(skill);
        }

        public void UpdateDisplay(bool  isFeint,
                                  Skill skill,
                                  Action callback = null)
        {
            // If the stunned button is showing, the card goes back to its normal state and becomes
            // interactable before it is redrawn.
            if (m_BtnStunned.isActiveAndEnabled)
            {
                ResetCard();
                ToggleInteractable(true);
            }

            // The weakness effect plays only when the incoming skill has a weakness and its id
            // differs from the stored Skill's. Feint displays never update Skill, so the
            // comparison is always against the last non-feint skill.
            if (skill.HasWeakness())
            {
                var s1 = Skill != null ? Skill.Id.GetSkillId() : string.Empty;
                var s2 = skill.Id.GetSkillId();

                if (s2 != s1)
                {
                    PlayFx(CombatCardFx.CardWeakness);
                }
            }

            m_ImgOverlay.sprite = m_OverlaySprites.WrapIndex(skill.Level);
            m_Frame.Initialise(skill);

            var m = skill.HasSecondary();

            m_SecondaryObjs.ForEach(go => go.SetActive(m));

            // The optional callback goes to the icon loader together with this card, rather than
            // running when UpdateDisplay returns.
            m_ImgIcon.LoadAndApplyIcon(skill.Move.SpriteId,
                                       skill.Move.LoadImage,
                                       callback,
                                       null,
                                       this);

            m_ImgSecondary.sprite = m_SecondarySprites.GetImage(skill.Secondary.Attribute);
            m_ImgTarget.sprite    = m_TargetSprites.GetImage(skill.Move.Targets);
            
            // GetColour picks a colour from the sign of the delta. For stamina, negative is green,
            // zero white and positive red. For value, positive is orange and the rest white.
            m_TxtStamina.color = GetColour(skill.StaminaDelta, Colour.Green, Colour.White, Colour.Red); 
            m_TxtValue.color   = GetColour(skill.ValueDelta, Colour.White, Colour.White, Colour.Orange);

            m_TxtSecondary.text = skill.Secondary.GetShortSummary();
            m_TxtStamina.text   = skill.Stamina.ToString("N0");
            m_TxtValue.text     = skill.Value.ToString("N0");
            m_TxtName.text      = skill.Move.Name;

            m_Popout.RefreshDisplay(skill);

            // A feint leaves Skill unchanged, so the real skill stays stored for the weakness
            // comparison and for callers.
            if (!isFeint)
            {
                Skill = skill;
            }
        }

        public void PlayFx(CombatCardFx type,
                           Action callback = null)
        {
            // The Task is built from the container count and the callback, and each container's
            // Play is given task.Increment.
            var task = new Task(m_Fx.Count, callback);
            m_Fx.ForEach(fx => fx.Play("FxCombat" + type, task.Increment));
        }

        public void StopFx(CombatCardFx type)
        {
            m_Fx.ForEach(fx => fx.Stop("FxCombat" + type));
        }

        /// <summary>
        /// Selection effects are stopped and IsSelected cleared. The popout switches to its stunned
        /// view, and the stunned button replaces the card button.
        /// </summary>
        public void EnableStunned()
        {
            StopAllFx();
            
            ToggleSelected(false, true);
            m_Popout.ToggleStunned(true);
            
            m_BtnStunned.SetActive(true);
            m_BtnCard.SetActive(false);
        }

        /// <summary>
        /// Undoes EnableStunned: clears selection, takes the popout out of stunned view and
        /// restores the card button.
        /// </summary>
        public void ResetCard()
        {
            StopAllFx();
            
            ToggleSelected(false, true);
            m_Popout.ToggleStunned(false);
            
            m_BtnStunned.SetActive(false);
            m_BtnCard.SetActive(true);
        }

        /// <summary>
        /// Hides the popout, reactivates the card and moves it to its start position. After 0.1
        /// seconds it sets the alpha straight to 1.
        /// </summary>
        public void ResetToStart()
        {
            HideDetailed();
            transform.SetActive(true);
            m_CombatObject.MoveToStart(false);
            
            this.WaitFor(0.1f, () => Appear(true));
        }

        public void Hide(bool instant)
        {
            m_CombatObject.MoveToOffscreen(instant);
        }

        /// <summary>
        /// IsSelected is updated whether or not effects are touched.
        /// </summary>
        public void ToggleSelected(bool state, bool withFx = true)
        {
            if (withFx)
            {
                if (state)  PlayFx(CombatCardFx.CardSelection);
                else        StopFx(CombatCardFx.CardSelection);
            }

            IsSelected = state;
        }

        /// <summary>
        /// The popout opens only while the card button or the stunned button is active and enabled.
        /// </summary>
        public void ShowDetailed()
        {
            if (m_BtnCard.isActiveAndEnabled || m_BtnStunned.isActiveAndEnabled)
            {
                m_Popout.SetActive(true);
            }
        }

        public void HideDetailed()
        {
            // Unity's overloaded null check also treats a destroyed popout as null.
            if (m_Popout != null)
            {
                m_Popout.SetActive(false);
            }
        }

        public void ResetPosition(bool state = true)
        {
            m_CombatObject.MoveToStart(state);
        }

        /// <summary>
        /// The disabled overlay shows when state is false, and m_Available follows state, which
        /// gates taps.
        /// </summary>
        public void Toggle(bool state,
                           bool enableIcon = true)
        {
            m_Disabled.SetActive(!state);
            m_Available = state;
        }

        /// <summary>
        /// Only enabling also calls Toggle(true). Disabling leaves the overlay and availability as
        /// they were.
        /// </summary>
        public void ToggleInteractable(bool state)
        {
            if (state)
            {
                Toggle(true);
            }

            m_BtnStunned.ToggleInteractable(state);
            m_BtnCard.ToggleInteractable(state);
        }

        /// <summary>
        /// Fades from the current alpha to 0 over 0.2 seconds. Appear fades to 1 over 0.5 seconds.
        /// </summary>
        public void Vanish(bool instant = false)
        {
            Fade(m_Canvas.alpha, 0, 0.2f, instant);
        }

        public void Appear(bool instant = false)
        {
            Fade(m_Canvas.alpha, 1, 0.5f, instant);
        }

        public void StopFxWeakness()
        {
            StopFx(CombatCardFx.CardWeakness);
        }

        private void StopAllFx()
        {
            m_Fx.ForEach(fx => fx.StopAllEffects());
        }

        private static Color GetColour(int    value,
                                       Colour negative,
                                       Colour normal,
                                       Colour positive)
        {
            if (value == 0)  return RGB.Get(normal);
            if (value > 0)   return RGB.Get(positive);
            if (value < 0)   return RGB.Get(negative);

            return Color.white;
        }

        private void Fade(float from,
                          float to,
                          float duration,
                          bool instant)
        {
            // Stops any running alpha tweens first, so an earlier fade cannot keep writing alpha
            // after this one starts.
            this.StopTweens<ValueTween>();

            if (!instant)
            {
                this.Create<ValueTween>(duration)
                    .Initialise(from, to, OnAlphaTick);
            }
            else
            {
                OnAlphaTick(to);
            }
        }

        private void OnAlphaTick(float t)
        {
            m_Canvas.alpha = t;
        }

        public void OnTapEnd(Interaction eventData)
        {
            if (m_Available)
                Selected(this);
        }

        public void OnLongPressBegin(Interaction eventData)
        {
            HeldDown(this);
        }

        public void OnLongPressEnd(Interaction eventData)
        {
            HeldUp(this);
        }

    #endregion
    }
}
