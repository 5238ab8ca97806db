/*
 * Root combo entry with blank text, whose children are the enum values of the given sort type,
 * with the current sort marked selected.
 */
using System.Collections.Generic;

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

    private void Create<T>(T sort)
    {
        SubData.AddRange(CreateByEnum(sort));
    }
}
