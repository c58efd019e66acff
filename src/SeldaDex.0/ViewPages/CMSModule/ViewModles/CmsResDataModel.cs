/*
 * Base model for CMS list items. Type tells categories, products and images apart, and ID keys
 * both server requests and saved settings. The KnownType entries let a DataContractSerializer
 * restore a CmsProduct or CmsMultProduct read through this base type.
 */
using System.Runtime.Serialization;
using Microsoft.Phone.Controls;
using SeldaDex._0.EnumLib;
using System;
using SeldaDex._0.ViewModels;

namespace SeldaDex._0.ViewPages.CMSModule.ViewModles
{
    [DataContract]
    [KnownType(typeof(CmsProduct))]
    [KnownType(typeof(CmsMultProduct))]
    public class CmsResDataModel : WebResItemViewModel
    {
        public enum TCmsResType
        {
            /// <summary>
            /// The later members follow in order, so ECategory is 1, EProduct 2 and EImage 3.
            /// </summary>
            ETopCategory = 0,
            ECategory,
            EProduct,
            EImage
        };

        /// <summary>
        /// Hides the base class's CmsType and has no DataMember attribute, so code that casts to
        /// WebResItemViewModel sees a separate value.
        /// </summary>
        public new TCmsType CmsType { set; get; }
        public CmsResDataModel(TCmsResType resType)
        {
            this.Type = resType;
        }

        [DataMember]
        public TCmsResType Type { set; get; }
        [DataMember]
        public string ID { set; get; }
}
}
