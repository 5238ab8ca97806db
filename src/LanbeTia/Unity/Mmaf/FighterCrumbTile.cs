/*
 * Shows a fighter's level and mugshot, or an empty-slot look when the profile id contains "empty".
 * Mugshots load asynchronously behind a spinner, and the default avatar is used when no sprite
 * comes back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class FighterCrumbTile : IconTile<FighterProfile>
    {
        /// <summary>
        /// GetEmptyId builds slot ids from this prefix. GetEmptyId(2) gives "empty2".
        /// </summary>
        private const string EmptyId = "empty";

        private Sprite m_OriginalAvatar;

        private RectTransform m_RectLevel, m_RectEmpty;

        private Text m_TxtLevel;

        public bool IsEmpty { get; private set; }

        protected override string ImgIconPath { get { return "ImgBg"; } }

        protected override void Awaken()
        {
            base.Awaken();

            m_RectLevel = m_Transform.FindRect("Level");
            m_RectEmpty = m_Transform.FindRect("Empty");

            // Stores the prefab's avatar as the fallback for a missing mugshot.
            m_OriginalAvatar = m_ImgIcon.sprite;
            m_TxtLevel = m_RectLevel.FindComponent<Text>("Txt");
        }

        protected override void PopulateWith(FighterProfile data)
        {
            // Any id that contains "empty" counts as an empty slot, not only ids that start with
            // it.
            IsEmpty = data.Id.Contains(EmptyId);

            m_RectLevel.SetActive(!IsEmpty);
            m_RectEmpty.SetActive(IsEmpty);
            m_ImgIcon.SetActive(!IsEmpty);

            if (IsEmpty) {
                HideSpinner();
            } else {
                // An empty slot shows no level and stops the spinner.
                m_TxtLevel.text = data.State.Level.ToString(2);
                LoadMugshot(data);
            }
        }

        public override void ToggleSelected(bool state)
        {
            base.ToggleSelected(state);
            ToggleFx(state);
        }

        public void ReloadMugshot()
        {
            // Empty slots have no mugshot, so a reload does nothing for them.
            if (!IsEmpty) {
                LoadMugshot(Item);
            }
        }

        private void LoadMugshot(FighterProfile profile)
        {
            // Loads only when the shown sprite is not already named after this profile's id. The
            // level is hidden and the spinner reset until the load ends.
            if (m_ImgIcon.sprite.name != profile.Id) {
                m_RectLevel.SetActive(false);
                ResetSpinner();

                PrefabSingleton<Screenshotter>.Instance.LoadMugshot(profile.Id, sprite => {
                    HideSpinner();

                    m_RectLevel.SetActive(true);
                    // A null sprite falls back to the original avatar.
                    m_ImgIcon.sprite = sprite ?? m_OriginalAvatar;
                });
            }
        }

        public static string GetEmptyId(int index)
        {
            return EmptyId + index.ToString();
        }
    }
}
