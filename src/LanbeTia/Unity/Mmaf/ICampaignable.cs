namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Gives the ability to apply a campaign to an object.
    /// </summary>
    public interface ICampaignable
    {
        /// <summary>
        /// Each implementer decides how the given StockCampaign changes it.
        /// </summary>
        void ApplyCampaign(StockCampaign campaign);
    }
}
