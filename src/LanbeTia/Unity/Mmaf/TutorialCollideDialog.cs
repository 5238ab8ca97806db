using LanbeTia.Unity.Mmaf;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// The class that controls the collision of two cards in the tutorial
    /// </summary>
    public class TutorialCollideDialog : Dialog
    {

        #region Private Fields

        [SerializeField]
        private GameObject m_TextOffencePrefab;
        
        [SerializeField]
        private GameObject m_TextDefencePrefab;
        
        [SerializeField]
        private GameObject m_OffenceEnterPrefab;
        
        [SerializeField]
        private GameObject m_DefenceEnterPrefab;
        
        [SerializeField]
        private GameObject m_DefenceBreakPrefab;
        
        [SerializeField]
        private GameObject m_OffenceImpactPrefab;
        
        [SerializeField]
        private GameObject m_ValueHighlightPrefab;

        private AnimationEffect m_FxTextOffence;

        private AnimationEffect m_FxTextDefence;

        private AnimationEffect m_FxOffenceEnter;

        private AnimationEffect m_FxDefenceEnter;

        private AnimationEffect m_FxDefenceBreak;

        private AnimationEffect m_FxOffenceImpact;

        private AnimationEffect m_FxOffenceValue;

        private AnimationEffect m_FxDefenceValue;

        private RectTransform m_DefenceCard;

        private RectTransform m_OffenceCard;

        private Text m_TxtDefence;

        private Text m_TxtOffence;

        private Action m_OnSkip = () => {};

        private Task m_DefenceSmashed;

        #endregion Private Fields

        #region Protected Methods

        /// <summary>
        /// Unity awake method. Inherit from CanvasSingleton if being used on a singleton class.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            m_DefenceCard = m_RectRoot.FindRect("RightPanel/Card");
            m_OffenceCard = m_RectRoot.FindRect("LeftPanel/Card");
            m_TxtDefence = m_DefenceCard.FindComponent<Text>("TxtValue");
            m_TxtOffence = m_OffenceCard.FindComponent<Text>("TxtValue");
            m_TxtBody = m_RectRoot.FindComponent<Text>("TextBox/Box/Txt");
        }

        #endregion Protected Methods

        #region Public Methods

        /// <summary>
        /// Show the dialog and begin the flow of events
        /// </summary>
        public override void Begin()
        {
            base.Begin();
            ShowTargets();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Follows on from Begin. Give some explanation and play a sound as the offence
        /// and defense card highlights appear on screen.
        /// </summary>
        private void ShowTargets()
        {
            PrefabSingleton<TutorialManager>.Instance.PlayFx("tfx6", false);
            m_TxtBody.LocaliseText("tutorial-collide-target");

            // Skipping runs the target step's completion early: it snaps the text effects and the
            // animation to their end and arms the next step.
            m_OnSkip = OnTargetsComplete;
            // The count of 3 matches the three callbacks below: the animation and the two text
            // effects entering. OnTargetsComplete runs only once all three have reported.
            Task task = new Task(3, m_OnSkip);
            m_Animation.Play("ShowTargets", task.Increment);
            m_FxTextOffence = SpawnEffect(m_TextOffencePrefab, m_RectRoot);
            m_FxTextDefence = SpawnEffect(m_TextDefencePrefab, m_RectRoot);
            m_FxTextOffence.Transition(TransitionType.Enter, TransitionDirection.Forward, task.Increment);
            m_FxTextDefence.Transition(TransitionType.Enter, TransitionDirection.Forward, task.Increment);
        }

        /// <summary>
        /// Called after the animations from ShowTargets have completed.
        /// </summary>
        private void OnTargetsComplete()
        {
            // From here, a press moves on to the values step. Snapping the effects and animation
            // to the end has no callback, so it does not advance the flow by itself.
            m_OnSkip = ShowValues;
            m_FxTextOffence.GetComponent<AnimationPlayer>().SnapToEnd();
            m_FxTextDefence.GetComponent<AnimationPlayer>().SnapToEnd();
            m_Animation.SnapToEnd();
        }

        /// <summary>
        /// Continued from ShowTargets and OnTargetsComplete. Show the values of the offense
        /// and defense cards and play some sounds to enforce this.
        /// </summary>
        private void ShowValues()
        {
            PrefabSingleton<TutorialManager>.Instance.StopFx(TutorialFxType.CollideTarget);
            PrefabSingleton<TutorialManager>.Instance.PlayFx("tfx7", false);

            // The same delegate serves as both the animation's completion and the skip action, so
            // a press and the end of the animation reach the same next step.
            m_OnSkip = OnValuesComplete;

            m_Animation.Play("ShowValues", m_OnSkip);
        }

        /// <summary>
        /// Called after the animations from ShowValues have completed.
        /// </summary>
        private void OnValuesComplete()
        {
            m_TxtBody.LocaliseText("tutorial-collide-value");

            // The next press starts the impact sequence. Nothing advances to it without the
            // button.
            m_OnSkip = SetupImpact;
            m_Animation.SnapToEnd();
        }

        /// <summary>
        /// Continued from OnValuesComplete. Stop the value effect and play the
        /// animation that sets the cards up for the impact.
        /// </summary>
        private void SetupImpact()
        {
            PrefabSingleton<TutorialManager>.Instance.StopFx(TutorialFxType.CollideValue);

            m_OnSkip = OnImpactSetup;

            m_Animation.Play("SetupImpact", m_OnSkip);
        }

        /// <summary>
        /// Show the effects for the offence and defense cards colliding and align their
        /// positions so it looks as if they are about to collide. The offense card will
        /// seemingly break through or smash the defense card. 
        /// </summary>
        private void OnImpactSetup()
        {
            // Input stays off for the whole impact sequence and is turned back on only when the
            // dialog has fully closed, in OnComplete.
            PrefabSingleton<ButtonManager>.Instance.ToggleInput(false);
            // An empty action, not null, so primary presses do nothing during the impact. They do
            // not fall through to closing the dialog.
            m_OnSkip = () => {};
            // Waits for both the offence enter effect and the "OffenceEnter" animation to finish.
            Task task = new Task(2, OnOffenceEnterComplete);
            m_FxOffenceEnter = SpawnPlayEffect(m_OffenceEnterPrefab, m_RectRoot, task.Increment);
            m_FxOffenceValue = SpawnLoopEffect(m_ValueHighlightPrefab, m_OffenceCard);
            m_Animation.Play("OffenceEnter", task.Increment);
        }

        /// <summary>
        /// Called after the offence card has made its traversal, a small
        /// period of dwelling is added before the defences effect is played.
        /// </summary>
        private void OnOffenceEnterComplete()
        {
            // Waits one second before the defence enters. m_FxOffenceValue is destroyed here, so
            // it must have been spawned in OnImpactSetup.
            UnityExtensions.WaitFor(this, 1f, () =>
            {
                DestroyEffect(m_FxOffenceValue);

                Task task = new Task(2, OnDefenceEnterComplete);
                m_FxDefenceEnter = SpawnPlayEffect(m_DefenceEnterPrefab, m_RectRoot, task.Increment);
                m_FxDefenceValue = SpawnLoopEffect(m_ValueHighlightPrefab, m_DefenceCard);
                m_Animation.Play("DefenceEnter", task.Increment);
            });
        }

        /// <summary>
        /// Called after the defense card has made its traversal, a small
        /// period of dwelling is added before the defense card is broken.
        /// </summary>
        private void OnDefenceEnterComplete()
        {
            UnityExtensions.WaitFor(this, 1f, () =>
            {
                // Stop playing the enter effects when the smash has started
                DestroyEffect(m_FxOffenceEnter);
                DestroyEffect(m_FxDefenceEnter);
                DestroyEffect(m_FxDefenceValue);

                // Kept in a field because OnDefenceSmash, fired by an effect event, supplies the
                // second increment through the wobble animation.
                m_DefenceSmashed = new Task(2, OnDefenceBroken);
                m_FxDefenceBreak = SpawnPlayEffect(m_DefenceBreakPrefab, m_RectRoot, m_DefenceSmashed.Increment);
                // The sound and wobble start at the "OnDefenceSmashed" event inside the break
                // effect, not when the effect ends.
                m_FxDefenceBreak.RegisterEvent("OnDefenceSmashed", OnDefenceSmash);
            });
        }

        private void OnDefenceSmash()
        {
            PlaySfx();
            // Now we shake while the value is changing
            m_Animation.Play("DefenceWobble", m_DefenceSmashed.Increment);
        }
            
        /// <summary>
        /// Called after the cards have smash effects and it is time to alter
        /// the defense cards values.
        /// </summary>
        private void OnDefenceBroken()
        {
            // Completes after the defence text exits, the "DefenceBreak" animation ends and the
            // nested waits finish. The nested waits below run alongside these, and about two
            // seconds after they start they also increment this task.
            Task task = new Task(3, OnDefenceDestroyed);
            m_FxTextDefence.Transition(TransitionType.Exit, TransitionDirection.Forward, task.Increment);
            m_Animation.Play("DefenceBreak", task.Increment);
            // A new highlight is spawned for the offence value change, since the earlier one was
            // destroyed in OnOffenceEnterComplete.
            m_FxOffenceValue = SpawnLoopEffect(m_ValueHighlightPrefab, m_OffenceCard);

            UnityExtensions.WaitFor(this, 1f, () =>
            {
                // Set the offense card value to the new value after impact
                m_TxtOffence.text = 4.ToString("N0");

                UnityExtensions.WaitFor(this, 1f, () =>
                {
                    DestroyEffect(m_FxOffenceValue);
                    task.Increment();
                });
            });

            // Set the defense card value to 0 since it is destroyed
            m_TxtDefence.text = 0.ToString("N0");
        }

        /// <summary>
        /// Called after the defense card value is reset, finalise the victory
        /// by displaying the offense cards final value.
        /// </summary>
        private void OnDefenceDestroyed()
        {
            UnityExtensions.WaitFor(this, 1f, () =>
            {
                // The dialog closes only after both the impact effect and the "OffenceImpact"
                // animation finish.
                Task task = new Task(2, OnComplete);
                m_FxOffenceImpact = SpawnPlayEffect(m_OffenceImpactPrefab, m_RectRoot, task.Increment);
                m_FxOffenceImpact.RegisterEvent("OnOffenceImpact", OnOffenceImpact);
                m_Animation.Play("OffenceImpact", task.Increment);
            });
        }

        /// <summary>
        /// Plays sound at the right time of the final effect..
        /// </summary>
        private void OnOffenceImpact()
        {
            PlaySfx();
        }

        /// <summary>
        /// Called when the collide should be complete. Reset anything done and
        /// close the dialog.
        /// </summary>
        private void OnComplete()
        {
            // Execute when the dialog is completely closed
            Closed += () =>
            {
                PrefabSingleton<ButtonManager>.Instance.ToggleInput(true);
            };

            // Closes after the offence text exits and at least one second has passed.
            Task task = new Task(2, Close);
            m_FxTextOffence.Transition(TransitionType.Exit, TransitionDirection.Forward, task.Increment);
            UnityExtensions.WaitFor(this, 1f, task.Increment);

            DestroyEffect(m_FxOffenceImpact);
        }

        /// <summary>
        /// Play an impact sound effect using the first offence skill that has no secondary.
        /// </summary>
        private void PlaySfx()
        {
            // Picks the first skill in AllSkills order whose move is offence and that has no
            // secondary. If none matches, skills[0] throws.
            List<Skill> skills = Singleton<Data>.Instance.Skills.AllSkills;
            skills = skills.FindAll(s => s.Move.Category == Category.Offence);
            skills = skills.FindAll(s => !s.HasSecondary());

            PrefabSingleton<SFXManager>.Instance.Impact(skills[0], 6);
        }

        /// <summary>
        /// Closes everything related to collide.
        /// </summary>
        public override void Close()
        {
            base.Close();
        }

        #endregion Private Methods

        #region Event Handlers

        /// <summary>
        /// Executes the primary button event.
        /// </summary>
        /// <param name="eventData">Event data associated with the invoking event.</param>
        public override void OnBtnPrimary(Interaction eventData)
        {
            // If the button delegate is null, we can assume the dialog has completed
            // If not invoke the skip action until there is nothing left to skip
            if (m_OnSkip == null)
            {
                OnBtnClose(eventData);
            }
            else
            {
                m_OnSkip.Invoke();
            }
        }

        #endregion Event Handlers
    
        #region Animation

        /// <summary>
        /// Spawn the specified prefab under the given parent.
        /// </summary>
        /// <param name="prefab">Prefab.</param>
        /// <param name="parent">Parent.</param>
        private AnimationEffect SpawnEffect(GameObject prefab, RectTransform parent)
        {
            return Utilities.Clone<AnimationEffect>(prefab, parent);
        }

        /// <summary>
        /// Spawn and play the specified prefab under the given parent.
        /// </summary>
        /// <returns>The play effect.</returns>
        /// <param name="prefab">Prefab.</param>
        /// <param name="parent">Parent.</param>
        /// <param name="callback">Callback.</param>
        private AnimationEffect SpawnPlayEffect(GameObject prefab, RectTransform parent, Action callback)
        {
            AnimationEffect fx = SpawnEffect(prefab, parent);
            fx.Play(callback);
            return fx;
        }

        /// <summary>
        /// Spawn and loop the specified effect
        /// </summary>
        /// <returns>The loop effect.</returns>
        /// <param name="prefab">Prefab.</param>
        /// <param name="parent">Parent.</param>
        private AnimationEffect SpawnLoopEffect(GameObject prefab, RectTransform parent)
        {
            AnimationEffect fx = SpawnEffect(prefab, parent);
            fx.Loop();
            return fx;
        }

        /// <summary>
        /// Destroys the animation effect, likely used to cancel an ongoing effect.
        /// </summary>
        /// <param name="fx">Effect.</param>
        private void DestroyEffect(AnimationEffect fx)
        {
            // The effect's whole GameObject is destroyed, so fx must not be used after this call.
            UnityEngine.Object.Destroy(fx.gameObject);
        }

        #endregion Animation
    }
}
