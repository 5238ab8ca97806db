/*
 * Holds the primary, secondary and basic skill lists for dealing one hand. Remove takes a drawn
 * skill out, and when that skill is a takedown or standup, every other takedown and standup in all
 * three lists goes too, so a hand gets at most one.
 */
using System.Collections.Generic;

public class SkillListHolder
{
    public List<Skill> Primary;
    public List<Skill> Secondary;
    public List<Skill> Basic;

    /// <summary>
    /// Expects exactly three lists in the order primary, secondary, basic; any other count is only
    /// logged and leaves the fields unset.
    /// </summary>
    public void Initialise(params List<Skill>[] lists)
    {
        if (lists.Length == 3)
        {
            Primary = lists[0].Clone();
            Secondary = lists[1].Clone();
            Basic = lists[2].Clone();
        }
        else
        {
            UnityEngine.Debug.LogError("Missing skill lists!");
        }
    }

    public void Remove(Skill skill)
    {
        // Only the first list that holds this exact instance, matched by reference, loses it.
        if (Primary.Find(s => (object)s == (object)skill) != null)
        {
            Primary.Remove(skill);
        }
        else if (Secondary.Find(s => (object)s == (object)skill) != null)
        {
            Secondary.Remove(skill);
        }
        else if (Basic.Find(s => (object)s == (object)skill) != null)
        {
            Basic.Remove(skill);
        }

        if (skill.HasSecondary(SecondaryType.Takedown) || skill.HasSecondary(SecondaryType.Standup))
        {
            RemoveTakedowns();
        }
    }

    private void RemoveTakedowns()
    {
        for (int i = 0; i < Primary.Count; i++)
        {
            if (Primary[i].HasSecondary(SecondaryType.Takedown) || Primary[i].HasSecondary(SecondaryType.Standup))
            {
                Primary.RemoveAt(i);
                i--;
            }
        }

        for (int i = 0; i < Secondary.Count; i++)
        {
            if (Secondary[i].HasSecondary(SecondaryType.Takedown) || Secondary[i].HasSecondary(SecondaryType.Standup))
            {
                Secondary.RemoveAt(i);
                i--;
            }
        }

        for (int i = 0; i < Basic.Count; i++)
        {
            if (Basic[i].HasSecondary(SecondaryType.Takedown) || Basic[i].HasSecondary(SecondaryType.Standup))
            {
                Basic.RemoveAt(i);
                i--;
            }
        }
    }
}
