/*
 * Holds the two skill pools a DrawSystem hand draws from: deck cards in Skills and basic moves in
 * Basic.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class SkillListHolder
    {
        public List<Skill> Skills;
        public List<Skill> Basic;

        public SkillListHolder()
        {
        }

        /// <summary>
        /// Expects exactly two lists, deck first and basic second, and stores each one's Clone().
        /// Any other count logs an error and leaves both fields unset.
        /// </summary>
        public void Initialise(params List<Skill>[] lists)
        {
            if (lists.Length == 2)
            {
                Skills = lists[0].Clone();
                Basic = lists[1].Clone();
            }
            else
                Debug.LogError("Missing skill lists!");
        }

        /// <summary>
        /// Matches by reference and removes only from Skills, so basic moves stay available for
        /// every card of the hand.
        /// </summary>
        public void Remove(Skill skill)
        {
            if (skill != null && Skills.Find(s => (object)s == (object)skill) != null) 
                Skills.Remove(skill);
        }

        /// <summary>
        /// Drops from both lists every skill whose secondary attribute is in types, stepping the
        /// index back after each RemoveAt.
        /// </summary>
        public void RemoveSecondary(List<SecondaryType> types)
        {
            for (int i = 0; i < Skills.Count; i++)
            {
                SecondaryType type = Skills[i].Secondary.Attribute;
                if (types.Contains(type))
                {
                    Skills.RemoveAt(i);
                    i--;
                }
            }
            for (int i = 0; i < Basic.Count; i++)
            {
                SecondaryType type = Basic[i].Secondary.Attribute;
                if (types.Contains(type))
                {
                    Basic.RemoveAt(i);
                    i--;
                }
            }
        }
    }
}
