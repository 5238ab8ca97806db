/*
 * Abstract tile for a training node that shows an arrow and a lock state and reports when its
 * content has loaded. Subclasses must assign m_DisabledOnLocked in Awaken before any populate,
 * because ToggleLocked uses it. They must also call OnLoaded when their content is ready.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public abstract class TrainingNodeTile : Tile<TrainingNode>
    {
        [SerializeField]
        private Sprite m_UnlockedArrow;
        [SerializeField]
        private Sprite m_LockedArrow;

        protected RectTransform m_DisabledOnLocked;
        protected Image m_ImgArrow;

        /// <summary>
        /// Defaults to a no-op, so OnLoaded can be called before any handler is set.
        /// </summary>
        private LoadedNodeTileHandler m_OnLoaded = (TrainingNodeTile arg) => { };

        protected override void Awaken()
        {
            base.Awaken();
            m_ImgArrow = m_Root.FindComponent<Image>("Arrow/ImgBg");
        }

        protected override void PopulateWith(TrainingNode data)
        {
            ToggleArrow(true);
            ToggleLocked(data.IsLocked());
        }

        public override void ToggleLocked(bool state)
        {
            base.ToggleLocked(state);
            m_ImgArrow.sprite = state ? m_LockedArrow : m_UnlockedArrow;
            m_DisabledOnLocked.SetActive(!state);
        }

        public void ToggleArrow(bool state)
        {
            m_ImgArrow.SetActive(state);
        }

        public void SetOnLoaded(LoadedNodeTileHandler onLoaded)
        {
            m_OnLoaded = onLoaded;
        }

        protected void OnLoaded()
        {
            m_OnLoaded.Invoke(this);
        }

        public override void ToggleSelected(bool state)
        {
            base.ToggleSelected(state);
            // Selection effects appear only once the tutorial is complete, and subclasses choose
            // the prefab through GetSelectedPrefab.
            if (PrefabSingleton<TutorialManager>.Instance.IsComplete())
            {
                ToggleFx(state, GetSelectedPrefab());
            }
        }

        protected virtual GameObject GetSelectedPrefab()
        {
            return m_FxPrefab;
        }
    }

}
