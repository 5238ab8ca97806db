/*
 * Shows one training discipline as a tile. After the base tile fills itself from the discipline,
 * the fighter's current belt in that discipline selects both the title's belt icon and the
 * background gradient. The tile is then shown as locked or unlocked from the discipline's own lock
 * state. Both images are found by child path in Awaken, so they must exist before any populate
 * call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class TrainingDisciplineTile : DisciplineTile
    {
        [SerializeField] BeltSprites m_Gradients;
        [SerializeField] BeltSprites m_BeltIcons;

        Image m_ImgIconBelt;
        Image m_ImgBg;

        protected override void Awaken()
        {
            base.Awaken();

            // Find components.
            m_ImgIconBelt = m_Transform.FindComponent<Image>("Main/Title/ImgBelt");
            m_ImgBg = m_Transform.FindComponent<Image>("Main/ImgBg");
        }

        protected override void PopulateWith(TrainingDiscipline data)
        {
            base.PopulateWith(data);

            // Set Belt Gradient and Icon
            DisciplineBelt belt = GameState.Fighter.Training.GetBelt(data.Type);
            m_ImgIconBelt.sprite = m_BeltIcons.GetImage(belt);
            m_ImgBg.sprite = m_Gradients.GetImage(belt);

            bool locked = data.IsLocked();
            ToggleLocked(locked);
        }

        public void PlayUnlockAnimation()
        {
        }

        public void StopUnlockAnimation()
        {
        }
    }
}
