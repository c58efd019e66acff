/*
 * Shows a horizontally sliding banner of ads on a canvas, one 430-pixel page per ad, and sends a
 * tap on the current page to the action that the ad's ADType selects. Add places each ad at the
 * next page slot. Every move comes either from the 5-second timer or from a finished drag; it
 * animates the canvas's Canvas.Left, and then storyBoardOperator_Completed wraps the position at
 * either end, updates the page indicator and restarts the timer. A drag stops the timer when it
 * starts, so automatic paging pauses while the user is sliding. The view model is given the
 * control itself and does the loading behind LoadAD.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using SeldaDex._0.EngineLib;
using SeldaDex._0.InterFace;
using SeldaDex._0.Model;
using System.Windows.Threading;
using SeldaDex._0.Resources.Strings;
using SeldaDex._0.ViewModels;
using SeldaDex._0.ViewPages.CMSModule.ViewModles;
using Microsoft.Phone.Controls;
using SeldaDex._0.ViewPages.WBModule;
using UmengSDK;
using SeldaDex._0.EnumLib;
using Microsoft.Phone.Tasks;

namespace SeldaDex._0.CustomCtrl
{
    public partial class CustomADCtrl : UserControl, ADinterface
    {
        // 隐藏分页控件
        public delegate void HiddenTipEventHandle();

        /// <summary>
        /// Raised with false when a gesture begins on the banner and with true when it completes.
        /// </summary>
        public delegate void IsVisibleHandler(bool IsVisible);

        private DispatcherTimer _timer;

        /// <summary>
        /// 控件一页宽度
        /// </summary>
        private const int KGridWidth = 430;

        /// <summary>
        /// 换一页时间
        /// </summary>
        private const int Time = 5000; // 毫秒

        /// <summary>
        /// Raised after an ad image has finished fading in.
        /// </summary>
        public HiddenTipEventHandle HiddenTip;

        public IsVisibleHandler IsVisible;

        /// <summary>
        /// Created in the constructor with this control passed as its ADinterface, and read in
        /// LayoutRoot_Tap for the ad list.
        /// </summary>
        private ADViewModel _adViewModel;

        public CustomADCtrl()
        {
            InitializeComponent();

            _adViewModel = new ADViewModel(this);
            Loaded += CustomADCtrl_Loaded;
            Unloaded += CustomADCtrl_Unloaded;
        }

        /// <summary>
        /// Resumes paging when the control is loaded again; until StartTime has created the timer
        /// there is nothing to start.
        /// </summary>
        void CustomADCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_timer != null && _timer.IsEnabled == false)
            {
                _timer.Start();
            }

        }

        /// <summary>
        /// Stops paging while the control is unloaded, so ticks do not keep animating a canvas that
        /// is not shown.
        /// </summary>
        void CustomADCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_timer != null)
            {
                _timer.Stop();
            }
        }

        public void LoadAD()
        {
            _adViewModel.LoadAD();
        }

        public void Add(ADModel model)
        {
            // 初始化Grid
            var grid = new Grid();
            grid.Style = (Style)Resources["GridStyle"];
            // Each new page goes one width to the right of the last: with two pages already on the
            // canvas, the new grid sits at Left 860.
            Canvas.SetLeft(grid, CanvasImageView.Children.Count * KGridWidth);

            // 初始化Image
            var imageView = new Image();
            var bitmap = new BitmapImage();
            bitmap.UriSource = new Uri(model.ImageURL, UriKind.RelativeOrAbsolute);
            imageView.Source = bitmap;
            imageView.ImageOpened += image_ImageOpened;
            imageView.Stretch = Stretch.UniformToFill;
            // The image starts fully transparent and is faded in by image_ImageOpened once its
            // bitmap has loaded.
            imageView.Opacity = 0;

            // 加值
            grid.Children.Add(imageView);
            CanvasImageView.Children.Add(grid);
        }

        /// <summary>
        /// 播放动画
        /// </summary>
        /// <param name="sender">点</param>
        /// <param name="e">参数</param>
        private void image_ImageOpened(object sender, RoutedEventArgs e)
        {
            // Hides the message text as soon as any image arrives, which also hides a load error
            // message set earlier.
            TextMessage.Visibility = Visibility.Collapsed;
            var sb = new Storyboard();
            // Animates this image's Opacity up to 1 from the 0 set in Add; the storyboard's
            // completion raises HiddenTip.
            var doubleAnimation = DAHelper.Create(sender as Image, 0.4, 1, new PropertyPath(OpacityProperty));
            sb.Children.Add(doubleAnimation);
            sb.Begin();
            sb.Completed += storyboard_Completed;
        }

        /// <summary>
        /// 获取选择页面
        /// </summary>
        public int Selected
        {
            get
            {
                // Converts the canvas offset to a slot index by truncating division: Left -860
                // gives -2, so 2. This is the raw slot on the canvas, used directly as the ADList
                // index in LayoutRoot_Tap.
                return Math.Abs(Convert.ToInt32(Canvas.GetLeft(CanvasImageView)) / KGridWidth);
            }
        }

        /// <summary>
        /// 获取总页数
        /// </summary>
        public int Count
        {
            set
            {
                // The page count is held by the ADTip indicator; the wrap limits in
                // storyBoardOperator_Completed read it back through this property.
                ADTip.Count = value;
            }
            get { return ADTip.Count; }
        }


        /// <summary>
        /// 动画完成
        /// </summary>
        /// <param name="sender">点</param>
        /// <param name="e">事件</param>
        private void storyboard_Completed(object sender, EventArgs e)
        {
            if (HiddenTip != null)
            {
                HiddenTip();
            }
        }

        /// <summary>
        /// 停止定时器
        /// </summary>
        public void StopTime()
        {
            // Does nothing before StartTime has created the timer.
            if (_timer != null) _timer.Stop();
        }

        /// <summary>
        /// 开启定时器
        /// </summary>
        public void StartTime()
        {
            // The timer is created once, on the first call, and its Tick handler is attached only
            // then, so repeated calls never stack handlers.
            if (_timer == null)
            {
                _timer = new DispatcherTimer();
                _timer.Tick += _timer_Tick;
                _timer.Interval = TimeSpan.FromMilliseconds(Time);
            }
            if (_timer.IsEnabled == false)
            {
                _timer.Start();
            }
        }

        /// <summary>
        /// 定时器跳转
        /// </summary>
        /// <param name="sender">点</param>
        /// <param name="e">事件</param>
        private void _timer_Tick(object sender, EventArgs e)
        {
            // 移动View
            double x = Canvas.GetLeft(CanvasImageView);

            // Moves one page to the left on each tick, e.g. from Left -430 to -860, which shows
            // the next ad.
            MoveAD(x - KGridWidth);
           
        }

        public void LoadError()
        {
            // Only the text changes here; it is seen only while TextMessage is still visible,
            // since image_ImageOpened collapses it.
            TextMessage.Text = StringResources.STRING_AD_LOAD_ERROR;
        }



        /// <summary>
        /// 拖动事件
        /// </summary>
        ///  <param name="sender"></param>
        ///  <param name="e">参数</param>
        private void GestureListener_DragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            // Marking the event handled stops it from being routed on to other gesture handlers.
            e.Handled = true;
            double Startpos = Canvas.GetLeft(CanvasImageView);
        
            // Follows the finger directly with no animation; the snap to a page happens in
            // DragCompleted.
            Canvas.SetLeft(CanvasImageView, Startpos + e.HorizontalChange);
        }

        /// <summary>
        /// 拖动完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GestureListener_DragCompleted(object sender, DragCompletedGestureEventArgs e)
        {
            e.Handled = true;
            // Integer division truncates toward zero, so for the usual negative offsets x /
            // KGridWidth * KGridWidth rounds toward 0, which is the page to the left.
            int x = Convert.ToInt32(Canvas.GetLeft(CanvasImageView));
            int iEnd = 0;
            // A rightward drag snaps to that rounded page, e.g. x -500 gives -430; a leftward drag
            // goes one width further, e.g. x -900 gives -860 - 430 = -1290, the next page.
            if (e.HorizontalChange > 0)
            {
                iEnd = x / KGridWidth * KGridWidth;
            }
            else
            {
                iEnd = x / KGridWidth * KGridWidth - KGridWidth;
            }
            MoveAD(iEnd);
        }


        /// <summary>
        /// 移动AD
        /// </summary>
        private void MoveAD(double dMoveTo)
        {
            // Every move builds a new storyboard that animates CanvasImageView's Canvas.Left to
            // dMoveTo with a cubic ease-out.
            var storyBoardOperator = new Storyboard();

            var doubleAnimation = DAHelper.Create(CanvasImageView, 0.4, dMoveTo,
          new PropertyPath(Canvas.LeftProperty));
            doubleAnimation.EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut };
            storyBoardOperator.Children.Add(doubleAnimation);



            storyBoardOperator.Begin();
            storyBoardOperator.Completed += storyBoardOperator_Completed;
        }
        /// <summary>
        /// Wraps the strip once the animation has ended at either end. With Count 3, a position at
        /// or beyond -1720 (that is -3 × 430 - 430) jumps back to -430, and a position of exactly 0
        /// jumps to -1290, so paging can continue in both directions.
        /// </summary>
        void storyBoardOperator_Completed(object sender, EventArgs e)
        {
            int currentX = Convert.ToInt32(Canvas.GetLeft(CanvasImageView));

            if (currentX <= -Count * KGridWidth - KGridWidth)
            {
                Canvas.SetLeft(CanvasImageView, -KGridWidth); 
            }

            if (currentX == 0)
            {
                Canvas.SetLeft(CanvasImageView, -Count * KGridWidth); 
            }
            // The indicator is one less than the slot: with Count 3, Left -430 selects indicator
            // page 0 and -1290 selects page 2.
            ADTip.Selected = Math.Abs(Convert.ToInt32(Canvas.GetLeft(CanvasImageView)) / KGridWidth) - 1;
            // Restarts automatic paging after every move, including after a drag that stopped the
            // timer in DragStarted.
            StartTime();

        }

        /// <summary>
        /// 拖动开始
        /// </summary>
        /// <param name="sender">触发</param>
        /// <param name="e">触发</param>
        private void GestureListener_DragStarted(object sender, DragStartedGestureEventArgs e)
        {
           // Pauses paging for the length of the drag.
           StopTime();
        }

        private void GestureListener_GestureBegin(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            if (IsVisible != null)
            {
                IsVisible(false);
            }
        }

        private void GestureListener_GestureCompleted(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            if (IsVisible != null)
            {
                IsVisible(true);
            }
        }

        /// <summary>
        /// Acts on the ad at slot Selected. Any exception thrown here, such as from a malformed
        /// link or an index outside ADList, is caught and the tap then does nothing.
        /// </summary>
        private void LayoutRoot_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
         
            try
            {

                // 点击检查
                if(_adViewModel.ADList.Count==0)
                {
                    // With no ads loaded there is nothing to open.
                    return ;
                }
                ADModel model = _adViewModel.ADList[Selected];

                // 提交友盟统计 
                var analyticsParams = new Dictionary<string, string> { };
                // Reports the ad's text, type and link to Umeng before acting on it.
                analyticsParams.Add("name", model.Text);
                analyticsParams.Add("type", model.Type.ToString());
                analyticsParams.Add("link", model.Link.ToString());
                UmengAnalytics.onEvent("App_Click_AD", analyticsParams);

                switch (model.Type)
                {
                    // Local links are app page paths navigated relative to the root frame; website
                    // links must be absolute URIs for the browser task; app ads open the store
                    // page for model.ID.
                    case ADType.ELocal:  
                        App.RootFrame.Navigate(new Uri( model.Link, UriKind.Relative));
                        break;
                    case ADType.EWebsite:
                        var task = new WebBrowserTask();
                        task.Uri = new Uri(model.Link, UriKind.Absolute);
                        task.Show();
                        break;
                    case ADType.EApp:
                        var marketTask = new MarketplaceDetailTask();
                        marketTask.ContentIdentifier = model.ID;
                        marketTask.Show();
                        break;
                    case ADType.EWeibo:
                        // Weibo ads open the status page with the ad text as both title and sn,
                        // and the ad's stored user name and password as id and pwd, each escaped
                        // for the query string.
                        App.RootFrame.Navigate(new Uri("/ViewPages/WBModule/WBStatusPage.xaml?type=topic&title=" + Uri.EscapeDataString(model.Text) + "&sn=" + Uri.EscapeDataString(model.Text) + "&id=" + Uri.EscapeDataString(model.UserName) + "&pwd=" + Uri.EscapeDataString(model.Password), UriKind.Relative));
                        break;
                    default:
                        // Any other type is treated as a wallpaper product.
                        GoWallpaper(model);
                        break;
                }
            }
            catch (Exception)
            {
                
            }

        }

        private   void GoSearch(string strType,string strText)
        {
            // Uses the escaped text as both title and text; strType is appended unescaped.
            string param = "?title=" + Uri.EscapeDataString(strText) + "&type=" + strType + "&text=" + Uri.EscapeDataString(strText);
            App.RootFrame.Navigate(new Uri("/ViewPages/WBModule/WBStatusPage.xaml" + param, UriKind.Relative));
        }

        /// <summary>
        /// Saves a product description under model.ID, with a cache path built from the ad text,
        /// before navigating; the same ID is passed as id in the display page query.
        /// </summary>
        private void GoWallpaper(ADModel model)
        {
            CmsProduct productModel = new CmsProduct();
            productModel.IsMultiLeveled = true;
            productModel.CmsType = TCmsType.ECartoon;
            productModel.ID = model.ID;
            productModel.CachePath = "/Cartoon/" + model.Text;
            productModel.DataMode = TDataMode.EWebRes;
            productModel.MsgTip = model.Text;
            productModel.Type = CmsResDataModel.TCmsResType.EProduct;
            Helper.SaveSetting<CmsResDataModel>(model.ID, productModel);


            string param = "?id=" + model.ID;
            param += "&type=" + model.Type.ToString();
            param += "&f=a";
            App.RootFrame.Navigate(new Uri("/ViewPages/CMSModule/CmsDisplayPage.xaml" + param, UriKind.Relative));
        }
    }
}
