/*
 * Renders a fight node on the map in one of three variants, champion, tutorial or standard, each a
 * child rect with its own toggler and star icons. Awaken caches those children once. PopulateWith
 * then shows exactly one variant and lights as many stars as the fighter's story has recorded for
 * the node. Locking or unlocking switches all three togglers together.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Fight node item.
    /// </summary>
    public class FightNodeItem : MapNodeItem<FightNode>
    {
        /// <summary>
        /// Used as the selection effect instead of the base prefab when the bound node is a
        /// champion.
        /// </summary>
        [SerializeField]
        private GameObject m_SelectedPrefabChampion;

        private RectTransform m_Champion;
        private RectTransform m_Standard;
        private RectTransform m_Tutorial;
        
        /// <summary>
        /// Filled in Awaken from the three variant rects, in champion, standard, tutorial order.
        /// </summary>
        private List<ObjectToggler> m_Togglers;
        private List<List<GameObject>> m_Stars;

        private Text m_TxtNumber;

        /// <summary>
        /// Awakens this instance.
        /// </summary>
        protected override void Awaken()
        {
            base.Awaken();

            m_Champion = m_Transform.FindRect("Champion");
            m_Standard = m_Transform.FindRect("Standard");
            m_Tutorial = m_Transform.FindRect("Tutorial");

            var nodes = new List<RectTransform>
            {
                m_Champion,
                m_Standard,
                m_Tutorial,
            };

            m_Togglers = nodes.Extract(r => r.GetComponent<ObjectToggler>());
            m_Stars = nodes.Extract(r => FindStarsFromRoot(r));
            
            // The number label is bound only from the standard variant's children.
            m_TxtNumber = m_Standard.FindComponent<Text>("TxtNumber");
        }
        
        /// <summary>
        /// Populates the with.
        /// </summary>
        /// <param name="data">Data.</param>
        protected override void PopulateWith(FightNode data)
        {
            base.PopulateWith(data);
            // The three conditions are mutually exclusive: champion takes priority over tutorial,
            // and standard shows only when neither flag is set.
            m_Champion.SetActive(data.IsChampion);
            m_Tutorial.SetActive(!data.IsChampion && data.IsTutorial);
            m_Standard.SetActive(!data.IsChampion && !data.IsTutorial);

            var stars = GameState.Fighter.Story.GetStarCount(data.Id);
            // Loops up to the longest star list and shows icon i when i is below the earned count,
            // e.g. 2 stars earned with 3 icons shows icons 0 and 1 and hides icon 2; each
            // variant's list is indexed up to that length.
            var num = m_Stars.Max(l => l.Count);
            for (var i = 0; i < num; i++)
            {
                m_Stars.ForEach(s => s[i].SetActive(i < stars));
            }

            m_TxtNumber.text = data.Number.ToString("N0");
        }

        public override void ToggleLocked(bool locked)
        {
            base.ToggleLocked(locked);
            // Togglers show their unlocked state whenever the node is not locked.
            m_Togglers.ForEach(t => t.SetState(!locked));
        }

        protected override GameObject GetFxSelectedPrefab()
        {
            // Falls back to the base prefab when no item is bound yet.
            return Item != null && Item.IsChampion ? m_SelectedPrefabChampion : base.GetFxSelectedPrefab();
        }

        private static List<GameObject> FindStarsFromRoot(RectTransform parent)
        {
            // Returns the game objects of the RectTransforms that FindComponents finds at the path
            // "Stars".
            return parent
                .FindComponents<RectTransform>("Stars")
                .Extract(r => r.gameObject);
        }
    }
}
