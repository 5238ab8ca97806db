/*
 * Shows a currency tab whose icon comes from the sprite set for the currency type parsed from the
 * tab's id, and whose effect follows the selected state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class CurrencyTabTile : TabTile
    {
        [SerializeField]
        private CurrencySprites m_Icons;

        protected override string ImgIconPath
        {
            get { return "ImgBg"; }
        }

        protected override void PopulateWith(GameData data)
        {
            base.PopulateWith(data);

            var type = data.Id.ParseEnum<CurrencyType>();
            m_ImgIcon.sprite = m_Icons.GetImage(type);
        }

        public override void ToggleSelected(bool state)
        {
            base.ToggleSelected(state);

            ToggleFx(state);
        }
    }
}
