/*
 * Stock campaign scopes, numbered implicitly from Global as 0 to SubDepartment as 5.
 */
namespace LanbeTia.Unity.Mmaf
{
    public enum StockCampaignType
    {
        Global,
        Brand,
        Product,
        Variation,
        Department,
        SubDepartment
    }
}
