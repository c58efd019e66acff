/*
 * One feed status shown in a grid. It adds text, ID, user, date and source fields to the
 * web-resource item, and the WBHelper parsers fill them in. StatusId of the last item in the list
 * becomes the since_id of the next request.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using SeldaDex._0.EnumLib;
using SeldaDex._0.ViewModels;
using System.IO.IsolatedStorage;
using QCSinaHelper;
using SeldaDex._0.CustomCtrl;
using SeldaDex._0.InterFace;
using SeldaDex._0.EngineLib;
using Microsoft.Xna.Framework;


namespace SeldaDex._0.ViewPages.WBModule.ViewModels
{
    public class WBStatus : WebResItemViewModel
    {
        public string StatusText { get; set; }
        /// <summary>
        /// The last item's value here is sent as since_id when the next page is requested.
        /// </summary>
        public string StatusId { get; set; }
        public string StatusUser { get; set; }
        public string StatusDate { get; set; }
        public string StatusSource { get; set; }
    }
}
