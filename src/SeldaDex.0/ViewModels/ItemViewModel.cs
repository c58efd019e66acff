/*
 * Abstract base for grid item view models. It mixes state saved through data contracts (the GIF
 * flag, decode flags, image size, layout style, message tip) with image sources that are never
 * serialized. ImageBitmap and MsgTip raise change notifications through the base class, and only
 * when the value actually changes. ItemSize maps the layout style to a fixed size from AppValue,
 * and subclasses decide how DataMode is stored.
 */
using SeldaDex._0.EnumLib;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using SeldaDex._0.PublicInc;

namespace SeldaDex._0.ViewModels
{
    [DataContract]
    public abstract class ItemViewModel : PropertyChangedEx , InterFace.IDecodeTask
    {
        private bool _isgif;

        /// <summary>
        /// 数据展示模式
        /// </summary>
        [DataMember]
        public abstract TDataMode DataMode { get; set; }

        [DataMember]
        public bool IsGif
        {
            get { return _isgif; }
            set
            {
                // Setting IsGif raises no change notification, so bound views see a new value only
                // when they re-read it.
                _isgif = value;
                GifVisibility = value ?
                    System.Windows.Visibility.Visible :
                    System.Windows.Visibility.Collapsed;
            }
        }

        private Visibility _gifvisibility; 

        /// <summary>
        /// The getter derives visibility from the IsGif flag, so it matches IsGif after
        /// deserialization without being serialized itself.
        /// </summary>
        [IgnoreDataMember]
        public Visibility GifVisibility
        {
            get
            {
                return _isgif ?
                 System.Windows.Visibility.Visible :
                 System.Windows.Visibility.Collapsed;
            }
            private set { _gifvisibility = value;  } 

        }

        /// <summary>
        /// 缩略图
        /// </summary>
        [IgnoreDataMember]
        private ImageSource _imageBitmap;

        /// <summary>
        /// 缩略
        /// </summary>
        [IgnoreDataMember]
        public ImageSource ImageBitmap
        {
            get { return this._imageBitmap; }
            set
            {
                // This compares references, so assigning the same image instance raises no
                // notification.
                if (_imageBitmap == value)
                    return;
                _imageBitmap = value;

                NotifyPropertyChanged("ImageBitmap");
            }
        }

        /// <summary>
        /// 原图
        /// </summary>
        [IgnoreDataMember]
        public ImageSource OrignBitmap { get; set; }


        [DataMember]
        public bool IsDecoded { get; set; }


        [DataMember]
        public bool IsODecoded { get; set; }

        [DataMember]
        public System.Double ImageHeight { get; set; }

        [DataMember]
        public System.Double ImageWidth { get; set; }

        [DataMember]
        public TGridItemStyle ItemStyle { get; set; }

        /// <summary>
        /// For example, EDisplayMode372_180 returns AppValue.KGrid372_180Style, and any style not
        /// listed falls back to the 135_135 size.
        /// </summary>
        public Size ItemSize()
        {
            switch (ItemStyle)
            {
                case TGridItemStyle.EDisplayMode210_210:
                    return AppValue.KGrid210_210Style;
                case TGridItemStyle.EDisplayMode282_282:
                    return AppValue.KGrid282_282Style;
                case TGridItemStyle.EDisplayMode372_180:
                    return AppValue.KGrid372_180Style;
                case TGridItemStyle.EDisplayMode372_120:
                    return AppValue.KGrid372_120Style;
                case TGridItemStyle.EDisplayMode384_120:
                    return AppValue.KGrid384_120Style;
                case TGridItemStyle.EDisplayMode252_120:
                    return AppValue.KGrid252_120Style;
                case TGridItemStyle.EDisplayMode135_135:
                    return AppValue.KGrid135_135Style;
                case TGridItemStyle.EDisplayMode210_350:
                    return AppValue.KGrid210_350Style;
                case TGridItemStyle.EDisplayMode140_196:
                    return AppValue.KGrid140_196Style;
                default:
                    return AppValue.KGrid135_135Style;
            }
        }

        private string _msgTip;

        [DataMember]
        public string MsgTip
        {
            get { return _msgTip; }
            set
            {
                // string.Equals accepts nulls, so setting null over null raises nothing.
                if (string.Equals(this._msgTip, value))
                    return;
                _msgTip = value;
                NotifyPropertyChanged("MsgTip");
            }
        }
    }
}
