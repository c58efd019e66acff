/*
 * Static helpers shared across the app's pages: settings persistence in isolated storage,
 * Start-screen tile pinning, image sizing and saving, URL and date parsing, and prompts on the UI
 * thread. Settings go through LoadSetting and SaveSetting, which serialize objects with
 * DataContractSerializer and share one lock, so reads and writes made through these two methods do
 * not overlap across threads. Image data flows from a view model through SetImage into
 * FavoritePicture or SavePicture. CreateImageWBitmap reads JPEG dimensions with GetStreamSize
 * before it scales. Prompts are posted to the UI dispatcher, so code on background threads can
 * report errors through them.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Info;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Media;
using System.Windows.Resources;
using Microsoft.Phone.Controls;
using SeldaDex._0.EnumLib;
using SeldaDex._0.CustomCtrl;
using SeldaDex._0.PublicInc;
using SeldaDex._0.ViewModels;
using SeldaDex._0.Resources.Strings;
using System.IO;
using SeldaDex._0.ViewPages.WBModule.ViewModels;
using SeldaDex._0.InterFace;

namespace SeldaDex._0.EngineLib
{
    /// <summary>
    /// 工具函数类
    /// </summary>
    public class Helper
    {
        /// <summary>
        /// Shared by LoadSetting and SaveSetting; one static object serializes every settings read
        /// and write, whatever the file name.
        /// </summary>
        static private object _thisLock = new Object();
        #region 属性
        /// <summary>
        /// 获取网络状态
        /// </summary>
        public static TNetworkStates NetworkStates
        {
            get
            {
                // The interface type is read again on each access, so the value can change between
                // calls.
                switch (NetworkInterface.NetworkInterfaceType)
                {
                    case NetworkInterfaceType.None:
                        return TNetworkStates.TNone;
                    // Wired Ethernet is grouped with Wi-Fi, so callers see both as TWiFi.
                    case NetworkInterfaceType.Ethernet:
                        return TNetworkStates.TWiFi;
                    case NetworkInterfaceType.Wireless80211:
                        return TNetworkStates.TWiFi;
                    case NetworkInterfaceType.MobileBroadbandGsm:
                        return TNetworkStates.TCSM;
                    case NetworkInterfaceType.MobileBroadbandCdma:
                        return TNetworkStates.TCDMA;
                    default:
                        // Any type not listed above falls to TOther.
                        return TNetworkStates.TOther;
                }
            }
        }

        #endregion

        #region 公用方法

        /// <summary>
        /// 返回固定磁贴ApplicationBarIconButton
        /// </summary>
        /// <param name="strTitle">标题</param>
        /// <param name="strBackground">背景图</param>
        /// <param name="strBackTitle">背面标题</param>
        /// <param name="strBackBackground">背面背景图</param>
        /// <param name="strURL">磁贴定位地址</param>
        /// <param name="IsResources">是否为资源图片</param>
        /// <returns></returns>
        public static ApplicationBarIconButton PinToStartMenu(string strTitle, string strBackground, string strBackTitle, string strBackBackground, string strURL, bool IsResources)
        {
            try
            {
                // The suffix is added before both the tile creation and the IsPinToStart check
                // below, so the check compares against exactly the URI the tile will carry.
                strURL += "&tile=true";
                ApplicationBarIconButton EditButton = new ApplicationBarIconButton();
                EditButton.Text = "固定";
                EditButton.IconUri = new Uri("/Resources/Images/pin.png", UriKind.Relative);
                // The handler runs when the button is tapped, not now; it captures the parameters
                // as variables, so reassigning strBackground inside it also changes the value seen
                // by later taps.
                EditButton.Click += (sender, e) =>
                {
                    try
                    {
                        // The back image is always the relative strBackBackground; only the front
                        // image depends on the branches below.
                        StandardTileData TileData = new StandardTileData { Title = strTitle, BackBackgroundImage = new Uri(strBackBackground, UriKind.Relative), BackTitle = strBackTitle };
                        if (strBackTitle == StringResources.STRING_COULUMN_MITO && IsResources) //如果栏目是东京发烧友，且是资源文件。则BackgroundImage赋默认值
                        {
                            TileData.BackgroundImage = new Uri(strBackground, UriKind.Relative);
                        }
                        else
                        {
                            if (strBackTitle == StringResources.STRING_SHARE_WEIBO && strBackground == "")
                            {
                                //如果来自微薄的固定磁贴。则从数据库检索该磁贴的背景
                                strBackground = GetWBTileBackground(strTitle, true);
                                TileData.BackgroundImage = new Uri(strBackground, UriKind.Relative);
                            }
                            // Whichever path was chosen, the image is looked up in the cache; when
                            // it cannot be loaded, the back image is used as the front as well.
                            using (Stream fs = LocalFileMan.LoadCachedImage("", strBackground))
                            {
                                if (fs == null)
                                {
                                    TileData.BackgroundImage = new Uri(strBackBackground, UriKind.Relative);
                                }
                                else
                                {
                                    // A found image is copied into the AppString.KShellContent
                                    // folder and referenced with an absolute isostore: URI, the
                                    // form a tile uses to read images from isolated storage.
                                    LocalFileMan.CacheImage(fs, LocalFileMan.GetParseFileName(strBackground), AppString.KShellContent);
                                    TileData.BackgroundImage = new Uri("isostore:" + AppString.KShellContent + LocalFileMan.GetParseFileName(strBackground), UriKind.Absolute);
                                }
                            }
                        }
                        ((ApplicationBarIconButton)sender).IsEnabled = false;
                        // The button was disabled just above, before creation, so if
                        // ShellTile.Create throws it stays disabled and only the error toast
                        // appears.
                        ShellTile.Create(new Uri(strURL, UriKind.Relative), TileData);
                    }
                    catch (Exception)
                    {
                        Helper.ShowToastPrompt(StringResources.STRING_PINTOSTART_ERROR);
                    }
                };
                // A URL that is already pinned yields a disabled button, so this button cannot
                // create the same tile twice.
                if (IsPinToStart(strURL)) EditButton.IsEnabled = false;
                return EditButton;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 删除Home微薄的磁贴，在注销时调用
        /// </summary>
        public static void DeleteMyHomeTile()
        {
            // Every active tile whose lower-cased navigation URI contains the resource string is
            // deleted; all other tiles are left alone.
            foreach (ShellTile v in ShellTile.ActiveTiles)
            {
                if (v.NavigationUri.ToString().ToLower().IndexOf(StringResources.STRING_WEIBO_HOME_RES) > -1)
                {
                    v.Delete();
                }
            }
        }
        /// <summary>
        /// 该url是否为已固定的磁贴
        /// </summary>
        /// <param name="strURL"></param>
        /// <returns></returns>
        public static bool IsPinToStart(string strURL)
        {
            // Both sides are lower-cased, so URIs that differ only in letter case count as the
            // same tile; the first match returns true.
            foreach (ShellTile v in ShellTile.ActiveTiles)
            {
                if (v.NavigationUri.ToString().ToLower() == strURL.ToLower())
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 提示短消息
        /// </summary>
        /// <param name="strMessage">消息内容</param>
        public static void ShowToastPrompt(string strMessage)
        {
            // BeginInvoke queues the toast on the UI thread and returns at once, so this can be
            // called from worker threads, and the prompt appears after the call has returned.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                CustomToastPrompt t = new CustomToastPrompt();
                t.Show(strMessage);
            });
        }
        /// <summary>
        /// 提示短消息
        /// </summary>
        /// <param name="message">消息内容</param>
        public static void ShowMessage(string message)
        {
            // Uses the same dispatch as ShowToastPrompt, so the caller does not wait for the user
            // to dismiss the modal box.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                // Show message
                 MessageBox.Show(message);
            });
        }
        /// <summary>
        /// 设置文件是否存储
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static bool FileExistsSetting(string filename)
        {
            // Any storage error is reported as false, the same as a missing file.
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    return store.FileExists(filename);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 反序列化获取流
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static Stream LoadStream(string fileName)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // Returns null when the file is missing; otherwise the caller gets an open read
                // stream and must dispose it.
                if (!store.FileExists(fileName)) return null;
                return store.OpenFile(fileName, FileMode.Open, FileAccess.Read);
            }
        }
        /// <summary>
        /// 获取设置
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static T LoadSetting<T>(string fileName)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // A missing file yields default(T), null for reference types, with no prompt; this
                // existence check is made outside the lock.
                if (!store.FileExists(fileName)) return default(T);
                lock (_thisLock)
                {
                    try
                    {
                        using (IsolatedStorageFileStream stream = store.OpenFile(fileName, FileMode.Open, FileAccess.Read))
                        {
                            // T must match the type SaveSetting wrote to this file, or
                            // deserialization fails and is handled by the catches below.
                            var serializer = new DataContractSerializer(typeof(T));
                            return (T)serializer.ReadObject(stream);
                        }
                    }
                    catch (SerializationException exp)
                    {
                        // Both kinds of failure show a toast naming the file and return
                        // default(T), so the return value alone does not tell a bad file from a
                        // missing one.
                        ShowToastPrompt(String.Format("Serialize error {0}:{1}", exp.Message, fileName));
                        return default(T);
                    }
                    catch (Exception e)
                    {
                        ShowToastPrompt(string.Format("Load error {0}:{1}", e.Message, fileName));
                        return default(T);
                    }
                }
            }
        }
        /// <summary>
        /// 保存设置
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="fileName"></param>
        /// <param name="dataToSave"></param>
        public static void SaveSetting<T>(string fileName, T dataToSave)
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                lock (_thisLock)
                {
                    try
                    {
                        // CreateFile replaces any existing file, so the whole object is rewritten
                        // on every save.
                        using (IsolatedStorageFileStream stream = store.CreateFile(fileName))
                        {
                            var serializer = new DataContractSerializer(typeof(T));
                            serializer.WriteObject(stream, dataToSave);

                        }
                    }
                    catch (Exception e)
                    {
                        // Write failures are rethrown to the caller, unlike LoadSetting, which
                        // turns its failures into a toast and default(T).
                        throw e;
                    }
                }
            }
        }

        /// <summary>
        /// 获取设备UID
        /// </summary>
        /// <returns></returns>
        public static string GetDeviceUID()
        {
            try
            {
                string strUid = LoadSetting<string>(AppStatistics.DeviceUID);
                // A missing or unreadable value comes back as the string "-1", never null.
                return strUid == null ? "-1" : strUid;
            }
            catch
            {
                return "-1";
            }
        }
        /// <summary>
        /// 存储UID
        /// </summary>
        /// <param name="uid"></param>
        public static void SaveDeviceUID(string uid)
        {
            try
            {
                // The old file is removed first and then rewritten; an error in either step is
                // swallowed, so the caller never learns whether the UID was stored.
                DeleteFile(AppStatistics.DeviceUID);
                SaveSetting<string>(AppStatistics.DeviceUID, uid);
            }
            catch { }
        }
        /// <summary>
        /// 获取一机一码
        /// </summary>
        /// <returns></returns>
        public static string GetDeviceID()
        {
            try
            {
                // Reads the platform's DeviceUniqueId byte array; any failure in reading or
                // converting it returns null.
                byte[] uid = (byte[])DeviceExtendedProperties.GetValue("DeviceUniqueId");
                string suid = "";
                // Each byte is appended as its decimal text with no separator or padding, e.g.
                // bytes 1, 23 and 255 give "123255".
                for (int i = 0; i < uid.Count(); i++) { suid += uid[i].ToString(); }
                return suid;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 获取url中的参数
        /// </summary>
        public static string GetUrlParameter(string strURL, string strParName)
        {
            try
            {
                // strParName is used as regex text, and the pattern captures everything after
                // name= up to the next &. The whole match, e.g. "id=5" from
                // "Page.xaml?id=5&tile=true", is split on '=' and its second part returned, so a
                // value holding '=' is cut there. With no match, the empty match has no second
                // part, the index throws, and the catch returns "".
                Regex m = new Regex(strParName + "=([^&]*)(|$)");
                return m.Match(strURL).ToString().Split('=')[1];
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// 获取AuthSingOn中指定的值
        /// </summary>
        public static string GetQueryParameter(string input, string parameterName)
        {
            // Splits on & and then on =, returning the value of the first pair whose name matches
            // exactly, or an empty string when none does. A matching item without '=' has no
            // second part and throws, and so does a null input.
            foreach (string item in input.Split('&'))
            {
                string[] parts = item.Split('=');
                if (parts[0] == parameterName)
                {
                    return parts[1];
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取微薄的错误提示信息
        /// </summary>
        public static string WBErrorMessage(string strCode)
        {
            XDocument xd;
            IEnumerable<string> es;
            try
            {
                // The error table is loaded from AppString.KWBErrorCfg on every call, and the
                // message of the first error element with a matching code attribute is returned.
                xd = XDocument.Load(AppString.KWBErrorCfg);
                es = xd.Descendants("error").Where(c => c.Attribute("code").Value == strCode).Select(c => c.Attribute("message").Value);
                return es.First();
            }
            catch (Exception)
            {
                // No match makes First throw, and an element missing either attribute throws on
                // Value; both cases return null here.
                return null;
            }
        }
        /// <summary>
        /// 创建菜单内容
        /// </summary>
        public static void CreateMenuItem(ApplicationBar applicationBar)
        {
            try
            {
                // The bar is made half transparent and gets About and Help entries, in that order;
                // each call adds two more entries to the bar.
                applicationBar.Opacity = 0.5;
                //创建菜单
                ApplicationBarMenuItem menuSave = new ApplicationBarMenuItem(StringResources.STRING_ZOOMPAGE_BUTTON_SAVE);
                ApplicationBarMenuItem menuAbout = new ApplicationBarMenuItem(StringResources.STRING_ZOOMPAGE_BUTTON_ABOUT);
                ApplicationBarMenuItem menuHelp = new ApplicationBarMenuItem(StringResources.STRING_ZOOMPAGE_BUTTON_HELP);
                menuAbout.Click += new EventHandler(menuAbout_Click);
                menuHelp.Click += new EventHandler(menuHelp_Click);
                 applicationBar.MenuItems.Add(menuAbout);
                applicationBar.MenuItems.Add(menuHelp);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 打开帮助页面
        /// </summary>
        private static void menuHelp_Click(object sender, EventArgs e)
        {
            // Navigation goes through App.RootFrame, so it works from whichever page owns the bar.
            App.RootFrame.Navigate(new Uri("/ViewPages/IntroducePage.xaml", UriKind.Relative));
        }
        /// <summary>
        /// 打开关于页面
        /// </summary>
        private static void menuAbout_Click(object sender, EventArgs e)
        {
            App.RootFrame.Navigate(new Uri("/ViewPages/AboutAppPage.xaml", UriKind.Relative));
        }
        /// <summary>
        /// 获取Stream解析尺寸
        /// </summary>
        /// <param name="aStream">stream</param>
        /// <returns>provision by Size</returns>
        public static Size GetStreamSize(Stream aStream)
        {
            // The whole stream is read into memory and then rewound to the start, so the caller
            // can decode the same stream afterwards.
            Byte[] _streamBytes = new Byte[aStream.Length];
            aStream.Position = 0;
            aStream.Read(_streamBytes, 0, _streamBytes.Length);
            aStream.Seek(0, SeekOrigin.Begin);
            // FF C0 is the JPEG baseline start-of-frame marker. A two-byte segment length and a
            // one-byte precision follow it, so the height sits at offsets 5 and 6 and the width at
            // 7 and 8, both big-endian.
            Byte[] _searchBytes = { 0xFF, 0xC0 };
            Byte[] HeightBytes = new Byte[2];
            Byte[] WidthBytes = new Byte[2];
            // The loop stops eight bytes short of the end, so reading i + 8 stays in range, and
            // the first marker found wins. If none is found, both arrays remain zero and the size
            // is 0 by 0, which CreateImageWBitmap treats as unreadable.
            for (int i = 0; i < _streamBytes.Length - 8; i++)
            {
                if (_streamBytes[i] == _searchBytes[0] && _streamBytes[i + 1] == _searchBytes[1])
                {
                    //find that
                    HeightBytes = new Byte[2] { _streamBytes[i + 5], _streamBytes[i + 6] };
                    WidthBytes = new Byte[2] { _streamBytes[i + 7], _streamBytes[i + 8] };
                    break;
                }
            }
            // The two bytes are joined as hex text and parsed in base 16, which equals high byte
            // times 256 plus low byte, e.g. 0x01 and 0xE0 give "01E0", that is 480.
            String _height = HeightBytes[0].ToString("X2") + HeightBytes[1].ToString("X2");
            String _width = WidthBytes[0].ToString("X2") + WidthBytes[1].ToString("X2");
            double _resultHeight = Convert.ToInt32(_height, 16);
            double _resultWidth = Convert.ToInt32(_width, 16);
            // Caps the width at 480 and scales the height by the same ratio, e.g. 1200 and 900
            // become 480 and 360.
            if (_resultWidth > 480)
            {
                _resultHeight = _resultHeight * 480 / _resultWidth;
                _resultWidth = 480;
            }
            _streamBytes = null;
            _searchBytes = null;
            HeightBytes = null;
            WidthBytes = null;
            // A full garbage collection is forced before returning, so the large byte copy can be
            // reclaimed right away.
            GC.Collect();
            return new Size(_resultWidth, _resultHeight);
        }
        /// <summary>
        /// 获取尺寸
        /// </summary>
        /// <param name="image"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static WriteableBitmap GetFirst(ImageSource image, double width, double height)
        {
            try
            {
                // Stretch.None keeps the image at its natural size, so rendering into a smaller
                // bitmap crops the image rather than scaling it.
                Image imgTriedImage = new Image();
                imgTriedImage.Source = image;
                imgTriedImage.Stretch = Stretch.None;
                //修正图片显示AppPanorama 
                height = height > AppValue.ScreenSize.Height ? AppValue.ScreenSize.Height : height;
                //WriteableBitmap创建时 宽度和高度必须为Int类型
                WriteableBitmap bitmap = new WriteableBitmap(Convert.ToInt32(width), Convert.ToInt32(height));
                bitmap.Render(imgTriedImage, null);
                bitmap.Invalidate();
                return bitmap;
            }
            catch (Exception)
            {
                // Any rendering failure returns null instead of throwing.
                return null;
            }
        }
        /// <summary>
        /// 处理Bitmap
        /// </summary>
        /// <param name="imageStream"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static WriteableBitmap CreateImageWBitmap(Stream imageStream, double width, double height, bool IsCheck)
        {
            // GetStreamSize reads the dimensions from the JPEG header, caps the width at 480 and
            // rewinds the stream; a 0 size means no frame marker was found, and no bitmap is made.
            Size _Size = GetStreamSize(imageStream);
            if (_Size.Width == 0 || _Size.Height == 0)
            {
                return null;
            }
            // Images reported taller than 10000 are replaced by the bundled default picture, and
            // scaling below uses the default picture's proportions.
            if (IsCheck && _Size.Height > 10000)
            {
                StreamResourceInfo info = Application.GetResourceStream(new Uri(AppString.KDefaultPic, UriKind.Relative));
                imageStream.Dispose();
                imageStream = info.Stream;
                _Size = GetStreamSize(imageStream);
            }
            // The image is scaled to the requested width; if that leaves it shorter than the
            // requested height, it is scaled up to the height instead, so the result covers the
            // whole target. E.g. a 480 by 360 header with a 480 by 800 target gives 480 by 360,
            // then 1067 by 800 after rounding.
            _Size.Height = width / _Size.Width * _Size.Height;
            _Size.Width = width;
            if (_Size.Height < height)
            {
                _Size.Width = height / _Size.Height * _Size.Width;
                _Size.Height = height;
            }
            // The JPEG is decoded into a bitmap of the covering size, then drawn unstretched into
            // a bitmap of exactly width by height, so any overflow is cropped.
            WriteableBitmap sourceBitmap = new WriteableBitmap(Convert.ToInt32(_Size.Width), Convert.ToInt32(_Size.Height));
            sourceBitmap.LoadJpeg(imageStream);
            Image imgTriedImage = new Image();
            imgTriedImage.Source = sourceBitmap;
            imgTriedImage.Stretch = Stretch.None;
            //WriteableBitmap创建时 宽度和高度必须为Int类型
            WriteableBitmap resultBitmap = new WriteableBitmap(Convert.ToInt32(width), Convert.ToInt32(height));
            resultBitmap.Render(imgTriedImage, null);
            resultBitmap.Invalidate();
            sourceBitmap = null;
            imgTriedImage.Source = null;
            imgTriedImage = null;
            // The stream is disposed here, including the default-picture stream when it replaced
            // the input, so callers must not reuse the stream they passed in; on the early null
            // return the stream stays open.
            imageStream.Dispose();
            return resultBitmap;
        }
        /// <summary>
        /// 原来的加载图片函数
        /// </summary>
        /// <param name="imageStream"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static BitmapImage CreateImageBitmap(Stream imageStream, double width, double height)
        {
            try
            {
                // The stream is decoded, then a target size is worked out that only ever shrinks
                // the image: first to fit the width, then to fit the height.
                BitmapImage avatarSource = new BitmapImage();
                avatarSource.SetSource(imageStream);
                Size _Size = new Size();
                // An image no wider than width leaves _Size at 0 by 0, so it is returned as
                // decoded, whatever its height. E.g. 800 by 600 with limits 480 by 240: fitting
                // the width gives 480 by 360, then fitting the height gives 320 by 240.
                if (avatarSource.PixelWidth > width)
                {
                    _Size.Height = avatarSource.PixelHeight * width / avatarSource.PixelWidth;
                    _Size.Width = width;
                }
                if (_Size.Height > height)
                {
                    _Size.Width = _Size.Width * height / _Size.Height;
                    _Size.Height = height;
                }
                if (_Size.Width != 0 && _Size.Height != 0)
                {
                    WriteableBitmap bmp = new WriteableBitmap(avatarSource);
                    Stream myStream = new MemoryStream();
                    // The bitmap is re-encoded as JPEG at quality 100 and the target size, then
                    // decoded again from the rewound memory stream to give the smaller image.
                    bmp.SaveJpeg(myStream, (int)_Size.Width, (int)_Size.Height, 0, 100);
                    myStream.Seek(0, SeekOrigin.Begin);
                    avatarSource = new BitmapImage();
                    avatarSource.SetSource(myStream);
                }
                return avatarSource;
            }
            catch (Exception)
            {
                // Any decode or encode failure returns null; the input stream is not disposed by
                // this method.
                return null;
            }
        }
        /// <summary>
        /// 按微博url编码字符串
        /// </summary>
        /// <param name="strText"></param>
        /// <returns></returns>
        public static string Encode(string strText)
        {
            return System.Net.HttpUtility.UrlEncode(strText);
        }

        /// <summary>
        /// 设置图片Source，Name这两个值
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private static void SetImage(ItemViewModel model, ref string imageName, ref Stream imageSource)
        {
            try
            {
                // The name and stream are filled according to where the item's data lives; a mode
                // not listed leaves both as the caller passed them.
                switch (model.DataMode)
                {
                    case TDataMode.EMobile:
                        IMobileTask iMT = model as IMobileTask;
                        imageName = iMT.ImageData.Name;
                        imageSource = iMT.ImageData.GetImage();
                        break;

                    case TDataMode.EStorage:
                        IStorageTask iST = model as IStorageTask;
                        imageName = LocalFileMan.GetParseFileName(iST.Path);
                        // Storage items are named by the file part of their path and loaded from
                        // that same path.
                        imageSource = LocalFileMan.LoadCachedImage("", iST.Path);
                        break;

                    case TDataMode.EWebRes:
                        IWebResTask iWRT = model as IWebResTask;
                        // Web status items are named by their status id plus .jpg, and the cache
                        // lookup uses the same name; other web items use their own ImageName.
                        imageName = iWRT is WBStatus ? ((WBStatus)iWRT).StatusId + ".jpg" : iWRT.ImageName;
                        imageSource = LocalFileMan.LoadCachedImage(iWRT is WBStatus ? ((WBStatus)iWRT).StatusId + ".jpg" : iWRT.ImageName, iWRT.OriginlCachePath);
                        break;

                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 收藏图片
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static bool FavoritePicture(ItemViewModel model)
        {
            try
            {
                Stream imgSource = null;
                string imageName = "";
                // SetImage hands over an open stream that this method then owns; using accepts a
                // null stream and simply disposes nothing.
                SetImage(model, ref imageName, ref imgSource);
                using (imgSource)
                {
                    // When there is no image, there is nothing to favorite, and false is returned
                    // instead of an exception.
                    if (imgSource == null) return false;
                    // An image already in the favorites folder under the same name throws with a
                    // user-facing message that callers can show; the catch passes it on.
                    if (LocalFileMan.IsImageCached(AppString.KFavoritePath, imageName))
                    {
                        throw new Exception(StringResources.STRING_ZOOMPAGE_SAVE_MSG);
                    }

                    // Returns whatever CacheImage reports for the copy into
                    // AppString.KFavoritePath.
                    return LocalFileMan.CacheImage(imgSource, imageName, AppString.KFavoritePath);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 保存图片
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static bool SavePicture(ItemViewModel model)
        {
            Stream Source = null;
            string imageName = "";
            SetImage(model, ref imageName, ref Source);
            // The image stream is closed on every way out, the duplicate and an error included.
            using (Source)
            {
                MediaLibrary ml = new MediaLibrary();
                // Duplicates are detected by picture name only, across the phone's whole media
                // library.
                IEnumerable<Picture> pics = from c in ml.Pictures
                                            where c.Name == imageName
                                            select c;
                if (pics.Count() > 0)
                {
                    throw new Exception(StringResources.STRING_ZOOMPAGE_SAVE_PHONE_MSG);
                }
                // The image is added to the phone's picture library under imageName; failures
                // propagate to the caller.
                ml.SavePicture(imageName, Source);
            }
            return true;
        }
        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns></returns>
        public static bool DeleteFile(string strPath)
        {
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // A missing file is not an error, so the result is true whether or not
                    // anything was deleted; only a storage failure gives false.
                    if (store.FileExists(strPath)) store.DeleteFile(strPath);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 检索Home微博的磁贴背景
        /// </summary>
        /// <param name="strColumnName"></param>
        /// <param name="canThumbnail"></param>
        /// <returns></returns>
        public static string GetWBTileBackground(string strColumnName, bool canThumbnail)
        {
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    string strPath; string[] sfs;
                    // The column's folder of original images under AppString.KWBCacheRootPath is
                    // preferred. Without it, the column's thumbnail folder is used when
                    // canThumbnail allows; otherwise the result is an empty string.
                    if (store.DirectoryExists(AppString.KWBCacheRootPath + strColumnName + AppString.KWBOriginalCacheRootPath))
                    {
                        strPath = AppString.KWBCacheRootPath + strColumnName + AppString.KWBOriginalCacheRootPath;
                        sfs = store.GetFileNames(strPath + "/*.jpg");
                    }
                    else
                    {
                        if (!canThumbnail) return "";
                        strPath = AppString.KWBCacheRootPath + strColumnName;
                        sfs = store.GetFileNames(strPath + "/*.jpg");
                    }
                    // GetFileNames returns bare names, so the folder path is prepended. The first
                    // .jpg returned is used, and an empty folder or any error gives an empty
                    // string.
                    if (sfs.Length > 0)
                    {
                        return strPath + "/" + sfs[0];
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// 删除文件夹中的数据
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static void DeleteDirectory(string path)
        {
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!store.DirectoryExists(path)) return;
                    // Deletion is depth first: subfolders are emptied and removed by recursion,
                    // then the files, and only then the folder itself, because isolated storage
                    // removes only empty directories.
                    string searchPattern = path + "\\*";
                    String[] directoryNames = store.GetDirectoryNames(searchPattern);
                    for (int i = 0; i < directoryNames.Length; i++)
                    {
                        String dirName = path + "\\" + directoryNames[i];
                        DeleteDirectory(dirName);
                    }
                    String[] fileNames = store.GetFileNames(searchPattern);
                    for (int i = 0; i < fileNames.Length; i++)
                    {
                        String fileName = path + "\\" + fileNames[i];
                        store.DeleteFile(fileName);
                    }
                    store.DeleteDirectory(path);
                }
            }
            catch (Exception)
            {
                // Errors are rethrown, and anything already deleted stays deleted.
                throw;
            }
        }
        /// <summary>
        /// twitter返回的时间是返回所在地的当前时间 格式为EEE MMM dd HH:mm:ss zzz yyyy 将其转换为对应地点的DateTime
        /// </summary>
        /// <param name="strTime"></param>
        /// <returns></returns>
        public static DateTime ConvertDateTime(string strTime)
        {
            try
            {
                // The zzz part reads an offset such as +0800, and ParseExact converts the result
                // to the device's local time; a string in any other shape throws FormatException
                // to the caller.
                return DateTime.ParseExact(strTime, "ddd MMM dd HH:mm:ss zzz yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 获取设备内存使用信息
        /// </summary>
        public static void WriteLineMemory()
        {
            // Each figure is turned from bytes into whole megabytes by integer division, e.g.
            // 157286400 bytes gives 150.
            int currentMemory = (int)DeviceStatus.ApplicationCurrentMemoryUsage / 1024 / 1024; //当前内存【M字节】
            int memoryLimit = (int)DeviceStatus.ApplicationMemoryUsageLimit / 1024 / 1024; //允许消耗的总内存【M字节】
            int totalMemory = (int)DeviceStatus.DeviceTotalMemory / 1024 / 1024; //设备总的【M字节】
            int peakMemory = (int)DeviceStatus.ApplicationPeakMemoryUsage / 1024 / 1024; //峰值【M字节】
            // StackFrame(1) refers to the frame of the method that called this one, not to this
            // method's own frame.
            System.Diagnostics.StackFrame sf = new System.Diagnostics.StackFrame(1);
        }
        #endregion

    }
}
