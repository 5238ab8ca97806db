/*
 * Shows the text and the single action button for one carousel page. Initialise chooses Select
 * when a profile is given, Create for an owned empty slot and Unlock for an unowned one. The
 * nickname and level appear only for a used slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class FighterManagementPanel : HudPanel
{
    // ----------------------------------------
    // Fields
    // ----------------------------------------

    // Private
    private RectButton m_BtnSelect;
    private RectButton m_BtnCreate;
    private RectButton m_BtnUnlock;

    private RectTransform m_RectLevel;

    private Text m_TxtNickname;
    private Text m_TxtLevel;
    private Text m_TxtCost;

    // ----------------------------------------
    // Unity Methods
    // ----------------------------------------

    protected override void Awake()
    {
        base.Awake();

        m_BtnSelect = m_Transform.FindComponent<RectButton>("BtnSelect");
        m_BtnCreate = m_Transform.FindComponent<RectButton>("BtnCreate");
        m_BtnUnlock = m_Transform.FindComponent<RectButton>("BtnUnlock");

        m_RectLevel = m_Transform.FindRect("Level");

        m_TxtLevel = m_RectLevel.FindComponent<Text>("Txt");
        m_TxtNickname = m_Transform.FindComponent<Text>("TxtNickname");
        m_TxtCost = m_Transform.FindComponent<Text>("BtnUnlock/Txt");
    }

    // ----------------------------------------
    // Methods
    // ----------------------------------------

    public void Initialise(FighterProfile profile, int index, bool isSlotOwned)
    {
        var isUsed = profile != null;

        // Button toggling
        m_BtnUnlock.SetActive(!isUsed && !isSlotOwned);
        // With profile null and the slot owned, only Create shows; with neither, only Unlock
        // shows; any profile shows only Select.
        m_BtnCreate.SetActive(!isUsed && isSlotOwned);
        m_BtnSelect.SetActive(profile != null);

        // The cost is looked up and formatted for every page, even when the Unlock button that
        // shows it is hidden; "N0" gives grouped digits with no decimals, e.g. 1500 becomes
        // "1,500" under an English culture.
        var cost = Data.Instance.Fighter.GetSlotCost(index);
        m_TxtCost.text = cost.ToString("N0");

        // Nickname and level are hidden for empty slots, so their text is left as it was.
        m_TxtNickname.SetActive(isUsed);
        m_RectLevel.SetActive(isUsed);

        if (isUsed) {
            m_TxtLevel.text = profile.State.Level.ToString(2);
            m_TxtNickname.text = profile.Name;
        }
    }
}
