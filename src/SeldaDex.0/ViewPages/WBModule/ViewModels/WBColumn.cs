/*
 * Describes one feed column as a storage-backed item. Its settings live in the nested Column
 * object, which the constructor creates so ColumnData is never null on a new instance.
 * WBStatusModel reads these settings to choose credentials and to label parsed statuses.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Serialization;

using SeldaDex._0.EnumLib;
using SeldaDex._0.ViewModels;
using SeldaDex._0.EngineLib;
using Microsoft.Phone.Controls;
using QCSinaHelper;
using SeldaDex._0.PublicInc;
using SeldaDex._0.CustomCtrl;
using SeldaDex._0.InterFace;
using SeldaDex._0.Resources.Strings;
using System.IO.IsolatedStorage;
using UmengSDK;
using WeiboSdk;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace SeldaDex._0.ViewPages.WBModule.ViewModels
{
    public class WBColumn : StorageItemViewModel
    {
        public Column ColumnData;

        public WBColumn()
            : base()
        {
            // The constructor always creates the settings object, so callers can fill it in
            // without a null check.
            ColumnData = new Column();
        }

        public class Column
        {
            /// <summary>
            /// When this is false, WBStatusModel overwrites UserID and Password with the app's
            /// default login before signing in.
            /// </summary>
            public bool IsDefault { get; set; }
            public bool IsLogin { get; set; }
            
            public string UserID { get; set; }
            public string Password { get; set; }
            public string ColumnName { get; set; }
            public string Keyword { get; set; }
            public string ScreenName { get; set; }
            /// <summary>
            /// WBStatusModel fills this in from the access token returned by a successful sign-in.
            /// </summary>
            public string AccessToken { get; set; }
            public string AccessSecret { get; set; }

            public bool ByKeyword { get; set; }

            public bool IsFollowed { get; set; }

            public string From { get; set; }
        }
    }

}
