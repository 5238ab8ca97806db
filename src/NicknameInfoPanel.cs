/*
 * Info panel that shows a nickname's name in the text under its Main rect.
 */
using UnityEngine;
using UnityEngine.UI;
using LanbeTia.Unity.Mmaf;

public class NicknameInfoPanel : HudPanel
{
    private RectTransform m_RectName;
    private Text m_TxtName;

    protected override void Awake()
    {
        base.Awake();
        m_RectName = m_Transform.FindRect("Main");
        m_TxtName = m_RectName.FindComponent<Text>("Txt");
    }

    public void Initialise(FighterNickname nickname)
    {
        m_TxtName.text = nickname.Name;
    }
}
