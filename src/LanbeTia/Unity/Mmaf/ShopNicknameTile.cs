/*
 * Nickname tile that shows an owned marker and the lock state, and never appears selected while
 * locked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf {
    public class ShopNicknameTile : NicknameTile {
        Image m_ImgOwned;

        protected override void Awaken() {
            base.Awaken();
            m_ImgOwned = m_Transform.FindComponent<Image>("ImgOwned");
        }

        protected override void PopulateWith(NicknameProduct data) {
            base.PopulateWith(data);
            m_ImgOwned.SetActive(data.IsOwned());
            ToggleLocked(data.IsLocked());
        }

        public override void ToggleSelected(bool state) {
            // The lock state is read from the lock object's active flag, so it reflects the last
            // ToggleLocked call made in PopulateWith.
            bool locked = m_Locked.gameObject.activeSelf;
            base.ToggleSelected(state && !locked);
        }
    }
}
