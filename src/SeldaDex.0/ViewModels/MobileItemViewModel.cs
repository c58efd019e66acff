/*
 * Item view model for a picture from the phone's media library, held as an XNA Picture. Its data
 * mode is fixed to EMobile.
 */
using Microsoft.Xna.Framework.Media;
using SeldaDex._0.InterFace;
using SeldaDex._0.Model;
using SeldaDex._0.ViewPages.CMSModule.ViewModles;
using SeldaDex._0.PublicInc;
using SeldaDex._0.EnumLib;
using System.Windows;
using Microsoft.Devices;



namespace SeldaDex._0.ViewModels
{
    /// <summary>
    /// MS相册里图片数据类型
    /// </summary>
    public class MobileItemViewModel : ItemViewModel,IMobileTask
    {
        /// <summary>
        /// The setter discards any value, so DataMode always reads EMobile.
        /// </summary>
        public override TDataMode DataMode
        {
            get
            {
                return TDataMode.EMobile;
            }
            set
            {
                return;
            }
        }
        public Picture ImageData
        {
           get;
           set;
        }

        public MobileItemViewModel()
        { }
    }
}
