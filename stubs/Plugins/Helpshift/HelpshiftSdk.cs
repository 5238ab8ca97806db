// Stand-in for the Helpshift support SDK (Helpshift.HelpshiftSdk). There is no support service
// or screen here: the FAQ, conversation and rating screens do not open.
namespace Helpshift
{
    public class HelpshiftSdk
    {
        private static readonly HelpshiftSdk s_Instance = new HelpshiftSdk();

        public static HelpshiftSdk getInstance()
        {
            return s_Instance;
        }

        public void install()
        {
        }

        public void login(string identifier, string name, string email)
        {
        }

        public void setSDKLanguage(string locale)
        {
        }

        public void showFAQs()
        {
        }

        public void showSingleFAQ(string questionPublishId)
        {
        }

        public void showConversation()
        {
        }

        public void showAlertToRateAppWithURL(string url)
        {
        }
    }
}
