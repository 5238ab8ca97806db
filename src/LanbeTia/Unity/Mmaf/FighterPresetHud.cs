/*
 * Shows the preset fighters, lets the player pick one, and passes it to fighter creation through
 * the static Selected field. BeginScreen keeps input off until the screen transition and the
 * equipment of every shown fighter have reported done. A fighter button selects the preset at the
 * button's number, and Select switches to FighterCreationHud.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanbeTia.Unity.Mmaf
{
    public class FighterPresetHud : HudController
    {
        protected List<RectButton> m_Buttons;

        protected RectButton m_BtnSelect;

        private List<PresetFighterController> m_Fighters;

        private List<FighterPreset> m_Presets;

        /// <summary>
        /// Shared with FighterCreationHud, which reads it to build the new profile. Awake resets it
        /// to null.
        /// </summary>
        public static FighterPreset Selected = null;

        public event Action<FighterPreset> FighterSelected = delegate { };

        protected override List<string> FighterNames { get { return GetFighterNames(); } }

        protected override string SubtitleKey { get { return GenericSubtitleKey; } }

        protected override bool AllowToast { get { return false; } }

        protected override bool AutoLocaliseTitle { get { return true; } }

        protected override bool HandleServerMessages { get { return false; } }

        protected override void Awake()
        {
            base.Awake();

            m_Fighters = m_FighterHolder.GetAll().Extract(f => (PresetFighterController) f);
            m_BtnSelect = m_Transform.FindComponent<RectButton>("BtnSelect");

            m_Buttons = transform.FindComponents<RectButton>();
            m_Buttons.Remove(m_BtnSelect);

            // Clears any preset left from an earlier visit.
            Selected = null;
        }

        public override void BeginHud()
        {
            base.BeginHud();
            // Select stays off until a fighter is chosen.
            m_BtnSelect.Toggle(false);
            m_Presets = Singleton<Data>.Instance.Fighter.PresetFighters;

            BeginScreen();
        }

        protected override void BeginScreen(bool enableInput = true, Action callback = null)
        {
            // Only as many fighters as both lists allow are equipped. With 4 presets and 3
            // controllers, maxEnv is 3 and the Task count is 4: three equip calls and one screen
            // transition.
            int maxEnv = m_Presets.Count.Min(m_Fighters.Count);
            Task task = new Task(maxEnv + 1, () => PrefabSingleton<ButtonManager>.Instance.ToggleInput(true));

            // Input stays off during the transition and is turned on by the Task's callback.
            base.BeginScreen(false, task.Increment);

            for (int i = 0; i < maxEnv; i++) {
                CustomiseState state = new CustomiseState(m_Presets[i]);
                m_Fighters[i].SetEquipment(state, task.Increment);
                m_Fighters[i].ToggleSelected(false);
            }
        }

        protected override void LeaveScreen()
        {
            ToScreen<FighterManagementHud>(true, TransitionDirection.Backward);
        }

        /// <summary>Called via the Unity API.</summary>
        public void OnBtnFighter(Interaction eventData)
        {
            // Button names are counted from 1, so a button named "2" selects preset 1 and fighter
            // 1.
            int index = int.Parse(eventData.Button.name) - 1;

            for (int i = 0; i < m_Fighters.Count; i++) {
                // Only the tapped fighter is shown as selected.
                m_Fighters[i].ToggleSelected(i == index);
            }

            Selected = m_Presets[index];
            m_BtnSelect.Toggle(true);
        }

        /// <summary>Called via the Unity API.</summary>
        public void OnBtnSelect(Interaction eventData)
        {
            ToScreen<FighterCreationHud>(true, TransitionDirection.Forward);
        }

        private static List<string> GetFighterNames()
        {
            int total = Singleton<Data>.Instance.Fighter.PresetFighters.Count;
            // Names "1" to the preset count. Three presets give "1", "2", "3".
            return Enumerable.Range(1, total).ToList().Extract(x => x.ToString());
        }
    }
}
