/*
 * Topic item that adds screen name, user ID and password strings to the web item model, and always
 * reports its mode as ETopic.
 */
using SeldaDex._0.EnumLib;

namespace SeldaDex._0.ViewModels
{
    public class TopicItemViewModel : WebBaseViewModel
    {
        public string ScreenName
        {
            get;
            set;
        }

        public string UserID
        {
            get;
            set;
        }
        public string Password
        {
            get;
            set;
        }

        public override TDataMode DataMode
        {
            get
            {
                return TDataMode.ETopic;
            }
            // Assignments are ignored, so no caller or deserializer can change the mode from
            // ETopic.
            set
            {

            }
        }
    }
}
