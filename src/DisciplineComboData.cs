/*
 * Root combo entry titled "Disciplines" with one unselected child per Discipline value, excluding
 * Basic and Misc.
 */
using System.Collections.Generic;

public class DisciplineComboData : ComboData
{
    public DisciplineComboData() : base("root", "Disciplines", false)
    {
        var types = Utilities.GetValues<Discipline>();
        types.Remove(Discipline.Basic);
        types.Remove(Discipline.Misc);

        types.ForEach(d => SubData.Add(new ComboData(d.ToString(), d.ToLongLocalisedString(), false)));
    }
}
