/*
 * Builds root ComboData trees for combo menus. One lists disciplines as children keyed by enum
 * name and labelled with the long localised name; the other fills its children from CreateByEnum
 * for a CustomiseSort or ShopSort value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTia.Unity.Mmaf
{
    public class DisciplineComboData : ComboData
    {
        public DisciplineComboData() :
            base("root", "Disciplines", false)
        {
            var all = Utilities.GetValues<Discipline>();
            // Basic and Misc are removed before the children are built, so neither appears as an
            // option.
            all.Remove(Discipline.Basic);
            all.Remove(Discipline.Misc);

            all.ForEach(d => SubData.Add(new ComboData(d.ToString(), d.ToLongLocalisedString(), false)));
        }
    }

    public class SubDepartmentComboData : ComboData
    {
        public SubDepartmentComboData(CustomiseSort sort) : base("root", string.Empty, false)
        {
            Create(sort);
        }

        public SubDepartmentComboData(ShopSort sort) : base("root", string.Empty, false)
        {
            Create(sort);
        }

        /// <summary>
        /// Generic so both sort constructors share one path into the base class's CreateByEnum.
        /// </summary>
        void Create<T>(T sort)
        {
            SubData.AddRange(CreateByEnum(sort));
        }
    }
}
