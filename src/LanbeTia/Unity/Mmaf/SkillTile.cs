/*
 * Fills a skill tile with a Skill's icon, frames, secondary effect, target, stamina, value and
 * name, and plays named effects on every PrefabEffectsContainer beneath it. PopulateWith starts
 * the icon load with OnImageLoaded, which forwards to the handler set through
 * SetLoadingCompleteHandler, so a caller can learn when the icon is ready. Effect names are
 * prefixed with FxSkill here, and with FxDeck by SkillDeckTile, before they reach the shared play
 * and stop helpers.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// The <see cref="Skill"/> tile with visual representation.
    /// </summary>
    public class SkillTile : IconTile<Skill>
    {
        [UnityEngine.SerializeField]
        private SecondarySprites m_SecondarySprites;
        [UnityEngine.SerializeField]
        private BodyPartSprites m_TargetSprites;
        [UnityEngine.SerializeField]
        protected List<UnityEngine.Sprite> m_OverlaySprites;


        private List<PrefabEffectsContainer> m_Fx;
        private List<UnityEngine.GameObject> m_SecondaryObjs;
        private List<SkillFrame> m_Frames;

        private Image m_ImgOverlay;
        private Image m_ImgSecondary;
        private Image m_ImgTarget;
        private Text m_TxtSecondary;
        private Text m_TxtStamina;
        private Text m_TxtValue;
        private Text m_TxtName;


        private System.Action m_LoadingComplete = delegate { };

        protected override string ImgIconPath
        {
            get
            {
                return "Icon/ImgIcon";
            }
        }

        /// <summary>
        /// Awaken this instance.
        /// </summary>
        protected override void Awaken()
        {
            base.Awaken();

            // Holds the effect containers found in children at wake time; the play, stop and
            // stop-all helpers act on each one.
            m_Fx = GetComponentsInChildren<PrefabEffectsContainer>().ToList();

            m_Locked = m_Transform.FindRect("Disabled");
            // The overlay image is looked up under the Disabled rect rather than the tile root.
            m_ImgOverlay = m_Locked.FindComponent<Image>("ImgBg");
            m_ImgSecondary = m_Transform.FindComponent<Image>("ImgSecondary");
            m_ImgTarget = m_Transform.FindComponent<Image>("ImgTarget");
            m_ImgIcon = m_Transform.FindComponent<Image>("ImgIcon");
            m_TxtSecondary = m_Transform.FindComponent<Text>("TxtSecondary");
            m_TxtStamina = m_Transform.FindComponent<Text>("TxtStamina");
            m_TxtValue = m_Transform.FindComponent<Text>("TxtValue");
            m_TxtName = m_Transform.FindComponent<Text>("TxtName");

            m_Frames = m_Transform.FindComponentsInChildren<SkillFrame>();

            // The secondary icon and its text are shown or hidden together in PopulateWith.
            m_SecondaryObjs = new List<UnityEngine.GameObject>()
            {
                m_ImgSecondary.gameObject,
                m_TxtSecondary.gameObject,
            };
        }

        /// <summary>
        /// Set the skill data.
        /// </summary>
        /// <param name="data">The skill.</param>
        protected override void PopulateWith(Skill data)
        {
            // Running effects are stopped only when the tile switches to a different skill;
            // refreshing the same skill leaves them playing.
            if (Item != null && Item != data)
            {
                StopAllFx();
            }

            var callback = new System.Action(OnImageLoaded);
            LoadIcon(data.Move, null, callback);

            m_ImgOverlay.sprite = m_OverlaySprites.WrapIndex(data.Level);

            m_Frames.ForEach(f => f.Initialise(data));

            var hasSecondary = data.HasSecondary();
            m_SecondaryObjs.ForEach(go => go.SetActive(hasSecondary));

            // The secondary sprite is set even when the secondary objects are hidden.
            m_ImgSecondary.sprite = m_SecondarySprites.GetImage(data.Secondary.Attribute);
            m_ImgTarget.sprite = m_TargetSprites.GetImage(data.Move.Targets);
            // Stamina turns red when its delta is positive and green when it is negative. Value
            // turns orange only on a positive delta and is white otherwise.
            m_TxtStamina.color = GetColour(data.StaminaDelta, Colour.Green, Colour.White, Colour.Red);
            m_TxtValue.color = GetColour(data.ValueDelta, Colour.White, Colour.White, Colour.Orange);

            m_TxtSecondary.text = data.Secondary.GetShortSummary();
            m_TxtStamina.text = data.Stamina.ToString("N0");
            m_TxtValue.text = data.Value.ToString("N0");
            m_TxtName.text = data.Move.Name;
        }

        public void SetLoadingCompleteHandler(System.Action callback)
        {
            // Replaces any earlier handler rather than adding to it.
            m_LoadingComplete = callback;
        }

        public void PlayFx(string name, System.Action callback = null)
        {
            PlayFxFromList("FxSkill" + name, callback);
        }

        protected void PlayFxFromList(string name, System.Action callback)
        {
            // The Task is built with the container count and a completion action that stops this
            // effect on every container and then calls back. Each container's Play reports through
            // task.Increment.
            var task = new Task(m_Fx.Count, () =>
            {
                StopFxFromList(name);
                callback.AttemptInvoke();
            });

            m_Fx.ForEach(fx => fx.Play(name, task.Increment));
        }

        protected void StopFxFromList(string name)
        {
            m_Fx.ForEach(fx => fx.Stop(name));
        }

        protected void StopAllFx()
        {
            m_Fx.ForEach(fx => fx.StopAllEffects());
        }

        private static UnityEngine.Color GetColour(int value, Colour negative, Colour normal, Colour positive)
        {
            // For example, a stamina delta of -2 returns the negative argument, Green, and a delta
            // of 0 returns White.
            if (value == 0)
            {
                return RGB.Get(normal);
            }
            else if (value > 0)
            {
                return RGB.Get(positive);
            }
            else if (value < 0)
            {
                return RGB.Get(negative);
            }

            return UnityEngine.Color.white;
        }


        private void OnImageLoaded()
        {
            m_LoadingComplete.AttemptInvoke();
        }

        public void ForcePlayAnim(string name)
        {
            // Plays the named animation directly, without the IsPlaying check that
            // PlayBasicAnimation in SkillDeckTile makes.
            m_Animation.Play(name);

        }
    }
}
