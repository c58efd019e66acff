/*
 * A list item backed by web resources. It carries thumbnail and original URLs, their cache paths,
 * the content type and an index, all marked DataMember so a data-contract serializer keeps them.
 */
using System;
using Microsoft.Xna.Framework.Media;
using Microsoft.Phone.Controls;
using System.IO.IsolatedStorage;
using SeldaDex._0.InterFace;
using System.Runtime.Serialization;
using SeldaDex._0.EnumLib;

namespace SeldaDex._0.ViewModels
{
    [DataContract]
    public class WebResItemViewModel : ItemViewModel, IWebResTask
    {
        /// <summary>
        /// DataMode is fixed to EWebRes, and the setter discards any value. It has no DataMember
        /// attribute, so it is not among the serialized members.
        /// </summary>
        public override TDataMode DataMode
        {
            get { return TDataMode.EWebRes; }
            set { }
        }

        [DataMember]
        public string ImageName { get; set; }

        [DataMember]
        public string CachePath { get; set; }

        [DataMember]
        public string OriginlCachePath { get; set; }

        [DataMember]
        public string ThumbnailUrl { get; set; }

        [DataMember]
        public string OriginalUrl { get; set; }

        /// <summary>
        /// CmsResListViewModel sets this to its list's type before it saves a tapped item.
        /// </summary>
        [DataMember]
        public TCmsType CmsType { get; set; }

        [DataMember]
        public string Index { get; set; }
    }
}
