/*
 * Concrete web item view model with a freely settable DataMode and three bindable text properties.
 * Each setter raises a change notification on every assignment, even when the value is unchanged.
 * Title and Content are cut down for display before storing, and the original full text is not
 * kept.
 */
using SeldaDex._0.EnumLib;
using System.Runtime.Serialization;

namespace SeldaDex._0.ViewModels
{
    public class WebBaseViewModel : ItemViewModel
    {
        public override TDataMode DataMode
        {
            get;
            set;
        }

        [IgnoreDataMember]
        private string _imageurl;

        /// <summary>
        /// 供网络绑定
        /// </summary>
        [IgnoreDataMember]
        public string ImageURL
        {
            get { return _imageurl; }
            set
            {
                _imageurl = value;
                NotifyPropertyChanged("ImageURL");
            }
        }

        [IgnoreDataMember]
        private string _title;

        [IgnoreDataMember]
        public string Title
        {
            get { return _title; }
            set
            {
                // value must not be null, since its Length is read. A 12-character title becomes
                // its first 10 characters plus "..." (13 in all), while an 11-character title is
                // kept whole.
                if (value.Length >= 12)
                {
                    _title = value.Substring(0, 10) + "...";
                }
                else
                {
                    _title = value;
                }

                NotifyPropertyChanged("Title");
            }
        }


        [IgnoreDataMember]
        private string _content;

        [IgnoreDataMember]
        public string Content
        {
            get
            {
                return _content;
            }
            set
            {
                // A 45-character value becomes its first 43 characters plus "..." (46 in all),
                // while 44 characters are kept unchanged.
                if (value.Length >= 45)
                {
                    _content = value.Substring(0, 43) + "...";
                }
                else
                {
                    _content = value;
                }

                NotifyPropertyChanged("Content");
            }
        }
    }
}
