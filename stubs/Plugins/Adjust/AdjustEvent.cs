// Stand-in for the Adjust SDK's event (com.adjust.sdk.AdjustEvent): the event token and its
// revenue.
namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        private readonly string m_EventToken;
        private double m_Revenue;
        private string m_Currency;

        public AdjustEvent(string eventToken)
        {
            m_EventToken = eventToken;
        }

        public void setRevenue(double amount, string currency)
        {
            m_Revenue = amount;
            m_Currency = currency;
        }
    }
}
