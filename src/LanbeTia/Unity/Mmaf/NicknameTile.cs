/*
 * A tile that shows a nickname's name in its TxtNickname child text.
 */
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class NicknameTile : Tile<NicknameProduct>
    {
        private Text m_TxtNickname;

        protected override void Awaken()
        {
            base.Awaken();
            // Expects a child "TxtNickname" with a Text component.
            m_TxtNickname = m_Transform.FindComponent<Text>("TxtNickname");
        }

        protected override void PopulateWith(NicknameProduct data)
        {
            m_TxtNickname.text = data.Name;
        }
    }
}
