/*
 * Shows one skill as a tile. The title holds its id and move name, and the stats line holds its
 * value, stamina and secondary attribute, each in its own colour.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTia.Unity.Mmaf
{
    public class DebugSkillTile : Tile<Skill>
    {
        Text m_TxtTitle;
        Text m_TxtStats;

        protected override void Awaken()
        {
            base.Awaken();
            m_TxtTitle = m_Transform.FindComponent<Text>("TxtTitle");
            m_TxtStats = m_Transform.FindComponent<Text>("TxtStats");
        }

        protected override void PopulateWith(Skill data)
        {
            // Value is tinted with its move category's colour doubled. N0 prints a whole number
            // with group separators, such as 1500 as 1,500 in an English culture.
            var val = "Val: " + data.Value.ToString("N0").Recolour(RGB.Get(data.Move.Category) * 2f);
            var sta = "Sta: " + data.Stamina.ToString("N0").Recolour(RGB.Get(Colour.CornflowerBlue));
            var sec = "Sec: " + data.Secondary.Attribute.ToString().Recolour("#ffba08");
            m_TxtStats.text = val + ", " + sta + ", " + sec;
            m_TxtTitle.text = data.Id + " - " + data.Move.Name;
        }
    }
}
