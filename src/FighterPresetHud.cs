/*
 * Screen where the player picks one of the preset fighters before moving on to creation. Start
 * loads the presets and calls BeginScreen, which dresses each preview fighter in its preset's
 * equipment and keeps input off until the screen and every fighter are ready. Pressing a fighter
 * button marks only that fighter as selected, stores its preset in the static Selected for the
 * next screen to read, and reveals the select button with a looping effect. Select moves forward
 * to FighterCreationHud, and leaving goes back to FighterManagementHud.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class FighterPresetHud : HudController
{
    protected List<RectButton> m_Buttons;
    protected RectButton m_BtnSelect;

    private List<PresetFighterController> m_Fighters;
    private List<FighterPreset> m_Presets;
    private UiEffect m_FxSelect;

    public event Action<FighterPreset> FighterSelected = arg => { };
    /// <summary>
    /// Static so the choice outlives this screen; Awake resets it to null so a choice from an
    /// earlier visit is not carried over.
    /// </summary>
    public static FighterPreset Selected = null;

    protected override List<string> FighterNames { get { return GetFighterNames(); } }
    protected override string SubtitleKey { get { return GenericSubtitleKey; } }
    protected override bool GlutenIntolerant { get { return true; } }
    protected override bool AutoLocaliseTitle { get { return true; } }

    protected override void Awake()
    {
        base.Awake();
        m_Fighters = m_FighterHolder.GetAll().Extract(f => (PresetFighterController)f);
        m_BtnSelect = m_Transform.FindComponent<RectButton>("BtnSelect");
        m_FxSelect = m_BtnSelect.GetComponentInChildren<UiEffect>();
        m_Buttons = base.transform.FindComponents<RectButton>();
        // After this removal, m_Buttons holds every button except the select button.
        m_Buttons.Remove(m_BtnSelect);
        Selected = null;
    }

    protected override void Start()
    {
        base.Start();
        m_BtnSelect.Toggle(false);
        m_FxSelect.Stop();

        m_Presets = Data.Instance.Fighter.PresetFighters;
        BeginScreen();
    }

    protected override void BeginScreen(bool enableInput = true, Action callback = null)
    {
        // Only indexes present in both lists are set up, so 5 presets and 4 fighters dress 4
        // fighters. The task counts those plus one for the base call.
        var length = MathsExtensions.Min(m_Presets.Count, m_Fighters.Count);
        var task = new Task(length + 1, () => MonoSingleton<ButtonManager>.Instance.ToggleInput(true));

        base.BeginScreen(false, task.Increment);
        for (int i = 0; i < length; i++)
        {
            var state = new CustomiseState(m_Presets[i]);
            m_Fighters[i].SetEquipment(state, task.Increment);
            m_Fighters[i].ToggleSelected(false);
        }
    }

    protected override void LeaveScreen()
    {
        this.ToScreen<FighterManagementHud>(true, TransitionDirection.Backward);
    }
    
    public void OnBtnFighter(Interaction eventData)
    {
        // Button names are one-based, so "2" picks index 1 in both the fighter list and the preset
        // list.
        var i = int.Parse(eventData.Button.name) - 1;
        for (int j = 0; j < m_Fighters.Count; j++)
        {
            m_Fighters[j].ToggleSelected(i == j);
        }

        Selected = m_Presets[i];
        m_BtnSelect.Toggle(true);
        // The check keeps the loop from restarting when the player switches between fighters.
        if (!m_FxSelect.IsPlaying)
        {
            m_FxSelect.Loop();
        }
    }

    public void OnBtnSelect(Interaction eventData)
    {
        this.ToScreen<FighterCreationHud>(true, TransitionDirection.Forward);
    }

    private static List<string> GetFighterNames()
    {
        var length = Data.Instance.Fighter.PresetFighters.Count;
        // Produces the names "1" to "N", one for each preset.
        return Enumerable.Range(1, length).ToList().Extract(x => x.ToString());
    }

    protected override void HandleServerMessage() { }
}
