/*
 * Describes one fight move as GameData: its discipline, the body parts it can target, a cage
 * position, a category and a display id. Skill wraps a Move and uses its target list for target
 * checks. The targets also produce a sort key, and localised unlock text comes from a key built
 * from the move's GameData id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    [System.Serializable]
    public class Move : GameData
    {
        [SerializeField]
		private Discipline m_Discipline;
        [SerializeField]
		private List<BodyPart> m_Targets;
        [SerializeField]
		private CagePosition m_Position;
		[SerializeField]
		private Category m_Category;
		[SerializeField]
		private string m_DisplayId;

        #region Properties

        /// <summary>
        /// Sprites are looked up by the display id, not by the GameData id.
        /// </summary>
        public override string SpriteId
        {
            get
            {
                return m_DisplayId;
            }
        }

        protected override string TextId
        {
            get
            {
                return m_Id.GetSkillId();
            }
        }

        public Discipline Discipline
        {
            get
            {
                return m_Discipline;
            }
        }

        public List<BodyPart> Targets
        {
            get
            {
                return m_Targets.Clone();
            }
        }

        public CagePosition Position
        {
            get
            {
                return m_Position;
            }
        }

        public Category Category
        {
            get
            {
                return m_Category;
            }
        }

		public string DisplayId
		{
			get
			{
				return m_DisplayId;
			}
		}

        #endregion

        #region Methods

        public bool HasTarget(BodyPart target)
        {
            return m_Targets.Contains(target);
        }

        /// <summary>
        /// Groups moves by which of head, torso and leg they hit, with head-including sets first.
        /// For example, Head and Leg gives 2 and Torso alone gives 4. Any set not matched above
        /// falls through to 6, including Leg alone and an empty target list.
        /// </summary>
        public int GetSortId()
        {
            //Head - 0
            if (HasTarget(BodyPart.Head) && !HasTarget(BodyPart.Torso) && !HasTarget(BodyPart.Leg))
            {
                return 0;
            }
            //Head/Torso - 1
            if (HasTarget(BodyPart.Head) && HasTarget(BodyPart.Torso) && !HasTarget(BodyPart.Leg))
            {
                return 1;
            }

            //Head/Leg - 2
            if (HasTarget(BodyPart.Head) && !HasTarget(BodyPart.Torso) && HasTarget(BodyPart.Leg))
            {
                return 2;
            }

            //All - 3
            if (HasTarget(BodyPart.Head) && HasTarget(BodyPart.Torso) && HasTarget(BodyPart.Leg))
            {
                return 3;
            }

            //Torso - 4
            if (!HasTarget(BodyPart.Head) && HasTarget(BodyPart.Torso) && !HasTarget(BodyPart.Leg))
            {
                return 4;
            }

            //Torso/Leg - 5
            if (!HasTarget(BodyPart.Head) && HasTarget(BodyPart.Torso) && HasTarget(BodyPart.Leg))
            {
                return 5;
            }

            //Leg - 6;
            return 6;
        }

        /// <summary>
        /// The key is the GameData id with a prefix, so an id of kick gives move-unlock-kick.
        /// </summary>
        public string GetUnlockText()
        {
            return Singleton<Localiser>.Instance.Localise("move-unlock-" + Id);
        }

        #endregion
    }
}
