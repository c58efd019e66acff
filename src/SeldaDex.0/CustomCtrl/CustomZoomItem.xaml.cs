/*
 * Shows a horizontally swipeable pager of large images, where a left, a middle and a right frame
 * sit side by side on a canvas that is dragged and then animated between fixed offsets. The
 * constructor reads the item list and the focused index from isolated storage settings and removes
 * both keys. It also makes an ImageFrameGroup the canvas data context and starts a
 * BackgroundWorker that queues decode tasks around the current index. A drag ends in ScrollTo,
 * whose storyboard completion calls ResetFrameImage to shift CurItemIndex, rebind the frames
 * through UpdateFrameImage and requeue decodes with LoadCurImageFrame. Decode callbacks from the
 * loader push finished bitmaps into whichever frame shows that item. Pinch and double tap hand the
 * middle bitmap to a separate zoom control and pause loading until it calls back through
 * ImageReload or HandleScale.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using SeldaDex._0.EngineLib;
using SeldaDex._0.InterFace;
using SeldaDex._0.PublicInc;
using SeldaDex._0.ViewModels;
using SeldaDex._0.EnumLib;
using SeldaDex._0.Resources.Strings;
using System.Collections.ObjectModel;
using System.Windows.Data;
using UmengSDK;

namespace SeldaDex._0.CustomCtrl
{
    public partial class CustomZoomItem : UserControl
    {
        #region variable

        /// <summary>
        /// Set to false by ImageReload so the drag that follows leaving zoom is ignored; DragDelta
        /// skips while it is false, and DragCompleted resets it to true and returns, so exactly one
        /// drag is swallowed.
        /// </summary>
        private bool IsMove = true;
        /// <summary>
        /// A forward swipe raises LoadNext when Count minus CurItemIndex is at most this value; for
        /// example Count 20 and index 15 gives 5, which fires.
        /// </summary>
        private const int KDistanceNum = 5;//剩余5张大图时下载更多内容       
        /// <summary>
        /// Target width used by GetImageSize when it scales an item's dimensions.
        /// </summary>
        private const double KScreenWidth = 480.0;
        /// <summary>
        /// Upper bound in seconds for the page animation, and the exact duration when the release
        /// velocity is zero.
        /// </summary>
        private const double KMoveTimeSpan = 0.25;
        /// <summary>
        /// Threshold shared by release velocity and horizontal change; a drag below it on both
        /// counts snaps back instead of paging.
        /// </summary>
        private const double KMinMoveLen = 100;
        private const int KGridWidth = 470;//图片实际显示容器的宽度。
        private const int KGridHeight = 728;//图片实际显示容器的高度。               
        /// <summary>
        /// Height threshold for vertical alignment: items shorter than 728 are centered in their
        /// frame, taller ones are top-aligned.
        /// </summary>
        private const int KScreenHeight = 728;//设备分辨率大小       
        /// <summary>
        /// Number of loop slots LoadCurImageFrame uses once the loader cache already holds
        /// something; with an empty cache it uses 4 instead.
        /// </summary>
        private const int KMaxCacheNum = 6;//一在线程运行中缓存图片的数目          
        /// <summary>
        /// Raised with a null sender and null args when a forward swipe comes near the end of the
        /// list, so a listener can append items.
        /// </summary>
        public event RoutedEventHandler LoadNext;
        /// <summary>
        /// Both counters are incremented in ScrollTo and sent to analytics when the control
        /// unloads.
        /// </summary>
        private int dStatisticsNext = 0;//下一页统计
        private int dStatisticsPreview = 0;//上一页统计


        public ImageFrameGroup FrameGroup { get; set; }
        /// <summary>
        /// Returns the grid's first child only if it is a ScrollViewer; the IsScale setter places a
        /// ListBox or an Image there, so this yields null in both of those cases.
        /// </summary>
        public ScrollViewer MidScrollViewer
        {
            get
            {
                if (GridMidFrame.Children.Count > 0)
                {
                    return GridMidFrame.Children[0] as ScrollViewer;
                }
                return null;
            }
        }
        /// <summary>
        /// Non-null only while IsScale is false, because that branch of the IsScale setter installs
        /// a ListBox as the grid's single child.
        /// </summary>
        public ListBox MidListBox
        {
            get
            {
                if (GridMidFrame.Children.Count > 0)
                {
                    return GridMidFrame.Children[0] as ListBox;
                }
                return null;
            }
        }
        /// <summary>
        /// When true, swiping past the last item shows the completion toast; notifyMsg then keeps
        /// it from showing again for the life of this control.
        /// </summary>
        public bool IsNotify = false;//判断是否为最后页面
        private bool notifyMsg = false;//判断是否显示完最后页    

        private bool _isscale = false;
        /// <summary>
        /// 是否启用手势缩放图片
        /// </summary>
        public bool IsScale
        {
            get { return _isscale; }
            set
            {
                // The flag is copied into FrameGroup first so that later MidFrame assignments
                // choose between direct binding and the strip list. A bitmap already assigned is
                // not re-sliced, because the MidFrame setter returns early for an unchanged value.
                _isscale = value;
                FrameGroup.IsScale = value;
                if (value == false)
                {
                    try
                    {                        
                        // The side frames are drawn unstretched in strip mode to match the middle
                        // strips, which also use Stretch.None.
                        ImageLeftFrame.Stretch = Stretch.None;
                        ImageRightFrame.Stretch = Stretch.None;
                        ListBox lb = new ListBox();
                        lb.Style = (Style)Resources["ListBoxStyle1"];
                        lb.ItemContainerStyle = (Style)Resources["ListBoxItemStyle"];
                        lb.Width = AppValue.ScreenSize.Width;
                        lb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        lb.VerticalAlignment = VerticalAlignment.Center;
                        // The list box takes its items from MidStackPanel on the data context,
                        // which the MidFrame setter fills with horizontal strips of the current
                        // bitmap.
                        var binding = new Binding("MidStackPanel");
                        binding.Mode = BindingMode.TwoWay;
                        lb.SetBinding(ListBox.ItemsSourceProperty, binding);
                        // Clearing before adding keeps exactly one child in the grid, and
                        // MidScrollViewer and MidListBox both read only index 0.
                        GridMidFrame.Children.Clear();
                        GridMidFrame.Children.Add(lb);
                    }
                    catch (Exception ex)
                    {
                        string s = ex.Message;
                    }
                }
                else
                {
                    // In scale mode the middle frame is one Image bound to MidFrame, which
                    // FrameGroup announces directly.
                    Image image = new Image();
                    var binding = new Binding("MidFrame");
                    binding.Mode = BindingMode.OneWay;
                    image.SetBinding(Image.SourceProperty, binding);

                    GridMidFrame.Children.Clear();
                    GridMidFrame.Children.Add(image);
                }
            }
        }
        public bool IsTextTipVisible = true;//判断当前图片是否启用文字提示

        /// <summary>
        /// Remembers the mode of the last ScrollTo so Storyboard_Completed and ResetFrameImage know
        /// whether the index must move; ResetFrameImage sets it back to EBack after it moves.
        /// </summary>
        private TScrollMode ScrollMode = TScrollMode.EBack;
        public bool IsLoadNextPage = false;
        // 用于信号判断图片是否第一次加载
        public bool IsLoaded = false;
        /// <summary>
        /// Zoom factor captured at pinch start; each pinch delta multiplies it by the gesture's
        /// distance ratio.
        /// </summary>
        public double ScaleValue = 1d;
        /// <summary>
        /// Index into ZoomViewModel of the item in the middle frame; the left and right frames
        /// always show the neighbours at index minus one and plus one.
        /// </summary>
        public int CurItemIndex = 0;//当前图片索引
        public BigImageLoader ImageEngine;
        /// <summary>
        /// 后台线程
        /// </summary>
        private BackgroundWorker BackgroundThread;
        //Frame动画
        private Storyboard storyBoardOperator;
        /// <summary>
        /// Also used as the identity list for decode callbacks, which locate items with IndexOf or
        /// reference comparison.
        /// </summary>
        public ObservableCollection<ItemViewModel> ZoomViewModel;
        #endregion
        #region Constructor
        public CustomZoomItem()
        {
            // TryGetValue leaves the out value at its default when the key is missing, which is
            // index 0 and a null list.
            IsolatedStorageSettings.ApplicationSettings.TryGetValue<int>(AppSetting.KFocusItemIndex, out CurItemIndex);
            IsolatedStorageSettings.ApplicationSettings.TryGetValue<ObservableCollection<ItemViewModel>>(AppSetting.KListViewModel, out ZoomViewModel);
            IsolatedStorageSettings.ApplicationSettings.Remove(AppSetting.KFocusItemIndex);
            IsolatedStorageSettings.ApplicationSettings.Remove(AppSetting.KListViewModel);
            //强制更新Model数据,如果设置标签被更改，则重新从本地或网络解析大图数据。
            ZoomViewModel[CurItemIndex].IsODecoded = false;

            // Must run before the handlers below are wired, since CanvasImageView,
            // CanvasZoomControl and the other named elements are created here.
            InitializeComponent();

            Loaded += new RoutedEventHandler(CustomZoomItem_Loaded);
            Unloaded += new RoutedEventHandler(CustomZoomItem_Unloaded);
            this.ManipulationStarted += new EventHandler<ManipulationStartedEventArgs>(CustomZoomItem_ManipulationStarted);
            // Needs to exist before UpdateFrameImage fills it and before the IsScale setter writes
            // FrameGroup.IsScale.
            FrameGroup = new ImageFrameGroup();
            CanvasImageView.DataContext = FrameGroup;      
            //=========================缩放相关========================            
            CanvasZoomControl.ScaleSmall += new CustomZoomCtrl.ScaleScrollEvent(HandleScale);
            CanvasZoomControl.ImageReload += new CustomZoomCtrl.ImageReLoadEvent(ImageReload);                        
            //=========================图片已加载入队列========================            
            ImageEngine = new BigImageLoader();
            // The loader reports progress through three callbacks: DecodeEnd with sizes,
            // IsSelected to ask whether a task is the focused item, and a completion event
            // carrying the finished entry.
            ImageEngine.DecodeEnd += new BigImageLoader.DecodeEndEventHandler(DecodeEnd);
            ImageEngine.IsSelected += new BigImageLoader.IsSelectedEventHandler(IsSelected);
            ImageEngine.ImageDecodeCompleteHandler += new ImageDecodeCompleteEventHandle(ImageEngine_ImageDecodeCompleteHandler);
            // Shows whatever bitmaps the items already hold, and only then starts the worker that
            // queues decodes for the missing ones.
            UpdateFrameImage();
            StartImageLoader();
        }
        /// <summary>
        /// 判断是否为当前选择的对象
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool IsSelected(ItemViewModel item)
        {
            // Answers the loader's question of whether a task is the item in the middle frame; an
            // item not in the list gives IndexOf -1 and so false.
            try
            {
                int index = ZoomViewModel.IndexOf(item);
                if (index < 0)
                    return false;
                return index == CurItemIndex;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Only a decode for the current item updates the middle frame's alignment and size; other
        /// items take their sizes later, when UpdateFrameImage runs with them as current or as
        /// neighbours.
        /// </summary>
        private void DecodeEnd(IDecodeTask Task)
        {
            try
            {
                int index = ZoomViewModel.IndexOf(Task as ItemViewModel);
                if (index < 0)
                    return;
                if (index == CurItemIndex)
                {
                    if (ZoomViewModel[CurItemIndex].ImageHeight < KScreenHeight)
                    {
                        FrameGroup.MidVerticalAlignment = VerticalAlignment.Center;
                    }
                    else
                    {
                        FrameGroup.MidVerticalAlignment = VerticalAlignment.Top;
                    }
                    FrameGroup.MidWidth = ZoomViewModel[CurItemIndex].ImageWidth;
                    FrameGroup.MidHeight = ZoomViewModel[CurItemIndex].ImageHeight;
                }
            }
            catch (Exception ex)
            {
            }
        }
        #endregion
        #region Methods & Events

        /// <summary>
        /// Drops queued decodes and cached images, passing the current index to ClearAllCache, then
        /// reports page counts; for example 3 forward and 2 back pages send next "3", preview "2"
        /// and sum "5".
        /// </summary>
        private void CustomZoomItem_Unloaded(object sender, RoutedEventArgs e)
        {
            ImageEngine.ClearAllTasks();
            ImageEngine.ClearAllCache(CurItemIndex);
            Dictionary<string, string> analyticsParams = new Dictionary<string, string> { { "next", dStatisticsNext.ToString() }, { "preview", dStatisticsPreview.ToString() }, { "sum", (dStatisticsNext + dStatisticsPreview).ToString() } };
            UmengAnalytics.onEvent("App_Drag_ZoomPage_Browse", analyticsParams);
        }


        private void CustomZoomItem_Loaded(object sender, RoutedEventArgs e)
        {
            // The first Loaded is skipped because the constructor has already filled the frames
            // and started loading; later Loaded events, such as returning to the page, repeat both
            // steps.
            if (IsLoaded)
            {
                UpdateFrameImage();
                StartImageLoader();
            }
            IsLoaded = true;
        }
        /// <summary>
        /// 启动Image Loader线程 
        /// </summary>
        private void StartImageLoader()
        {
            // Calling RunWorkerAsync on a busy BackgroundWorker throws InvalidOperationException,
            // so a new run starts only when the previous one has finished.
            if (BackgroundThread == null)
            {
                BackgroundThread = new BackgroundWorker();
                BackgroundThread.DoWork += new DoWorkEventHandler(ResetImage_DoWork);
                BackgroundThread.WorkerSupportsCancellation = true;
            }
            if (!BackgroundThread.IsBusy)
            {
                BackgroundThread.RunWorkerAsync();
            }
        }
        /// <summary>
        /// 取消Image Loader线程
        /// </summary>
        private void StopImageLoader()
        {
            // Only requests cancellation. DoWork checks CancellationPending once before it calls
            // LoadCurImageFrame, so a pass that has already started runs to its end.
            if (BackgroundThread != null && BackgroundThread.IsBusy)
            {
                BackgroundThread.CancelAsync();
            }
        }
        /// <summary>
        /// Scales the current item to KScreenWidth while keeping its aspect ratio; 960x1600 gives a
        /// factor of 2 and returns 480x800. A zero dimension returns 0x0 before the division is
        /// reached.
        /// </summary>
        private Size GetImageSize()
        {
            double ItemHeight = ZoomViewModel[CurItemIndex].ImageHeight;
            double ItemWidth = ZoomViewModel[CurItemIndex].ImageWidth;
            if (ItemHeight == 0 || ItemWidth == 0)
            {
                return new Size(0, 0);
            }
            ItemHeight = ItemHeight / (ItemWidth / KScreenWidth);
            ItemWidth = KScreenWidth;
            return new Size(ItemWidth, ItemHeight);
        }

        /// <summary>
        /// Runs on the worker thread, which is why LoadCurImageFrame changes the progress bar
        /// through the dispatcher.
        /// </summary>
        private void ResetImage_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            LoadCurImageFrame();
        }
        /// <summary>
        /// 开始触控
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GestureListener_PinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            // Ignored when scaling is off, while the disabling overlay is visible, before a middle
            // bitmap exists, or for GIF items. The first pinch swaps the pager for the zoom
            // control.
            if (!IsScale) return;
            if (RectangleEnabled.Visibility == Visibility.Visible) return;
            if (FrameGroup.MidFrame == null || ZoomViewModel[CurItemIndex].IsGif) return;//判断大小图片是否加载完，否则不允许触发事件
            if (CanvasZoomControl.Visibility != Visibility.Visible)
            {
                ActiveZoomCanvasControl(true);//启用缩放图片
            }
            // Taken after activation so the multiplier starts from the zoom control's current
            // scale rather than from 1.
            ScaleValue = CanvasZoomControl.ImageScale;//获取控件启用前的缩放因子大小
        }
        /// <summary>
        /// 缩放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GestureListener_PinchDelta(object sender, PinchGestureEventArgs e)
        {
            if (!IsScale) return;
            if (RectangleEnabled.Visibility == Visibility.Visible) return;
            if (FrameGroup.MidFrame == null || ZoomViewModel[CurItemIndex].IsGif) return;//判断大小图片是否加载完，否则不允许触发事件          
            // For example a start scale of 1.5 and a distance ratio of 2 set the image scale to 3.
            CanvasZoomControl.ImageScale = ScaleValue * e.DistanceRatio; //获取控件启用后的缩放因子大小   
        }
        /// <summary> 
        /// 刷新Image跟新一样Model            
        /// 双击屏幕默认启用缩放功能
        /// </summary>
        /// <param name="sender"></param> 
        /// <param name="e"></param>
        private void GestureListener_DoubleTap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            if (!IsScale) return;
            if (RectangleEnabled.Visibility == Visibility.Visible) return;
            if (FrameGroup.MidFrame == null || ZoomViewModel[CurItemIndex].IsGif) return;//判断大小图片是否加载完，否则不允许触发事件
            #region 加上空判断
            // Only taps whose original source is a Grid or an Image start zoom; taps on other
            // elements fall through unhandled.
            Grid GridParent = e.OriginalSource as Grid;
            Image ImageParent = e.OriginalSource as Image;
            if (GridParent == null && ImageParent == null) return;
            #endregion
            // Collapsed means the pager is still showing, so the zoom control receives the middle
            // bitmap before it handles the double tap.
            if (CanvasZoomControl.Visibility == Visibility.Collapsed)
            {
                //如果是第一次加载执行启用缩放功能图片功能
                ActiveZoomCanvasControl(true);//启用缩放图片
            }
            CanvasZoomControl.DoubleClick();//双击屏幕         
        }
        /// <summary> 
        /// 缩放结束          
        /// 缩放回退
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GestureListener_PinchCompleted(object sender, PinchGestureEventArgs e)
        {
            if (!IsScale) return;
            if (FrameGroup.MidFrame == null || ZoomViewModel[CurItemIndex].IsGif) return;//判断大小图片是否加载完，否则不允许触发事件
            // Completion calls StartTime and CheckScale on the zoom control; it does not check the
            // overlay rectangle, unlike the other pinch handlers.
            CanvasZoomControl.StartTime();
            CanvasZoomControl.CheckScale();
        }

        #region Hander

        /// <summary>
        /// The getter has a side effect: when the current item's original image is not yet decoded
        /// it shows a toast before returning false.
        /// </summary>
        public bool IsDecode
        {
            get
            {
                bool bDecode = true;
                if (!ZoomViewModel[CurItemIndex].IsODecoded)
                {
                    Helper.ShowToastPrompt(StringResources.STRING_BUTTON_IMAGE_UNLOAD);
                    bDecode = false;
                }
                return bDecode;
            }
        }
        /// <summary>
        ///  启用缩放操作
        /// </summary>
        /// <param name="active"></param>
        private void ActiveZoomCanvasControl(bool active)
        {
            // Entering zoom stops both loaders so decoding does not run while the user zooms, then
            // shows the zoom control with the middle bitmap. Leaving restarts the loader only if
            // it is idle.
            if (active)
            {
                StopAllBackgroundWorker();
                CanvasZoomControl.Visibility = Visibility.Visible;
                CanvasZoomControl.ImageSource = FrameGroup.MidFrame;
                CanvasImageView.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (!ImageEngine.IsLoaderBusy())
                {
                    ImageEngine.RunLoaderAsync();
                }
                CanvasZoomControl.Visibility = Visibility.Collapsed;
                CanvasImageView.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Click Action
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CustomZoomItem_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            // Any touch on the visible, enabled pager pauses loading and commits a page change
            // whose animation has not completed yet. ResetFrameImage does nothing when the pending
            // mode is EBack.
            if (CanvasImageView.Visibility == Visibility.Collapsed) return;
            if (RectangleEnabled.Visibility == Visibility.Visible) return;
            StopAllBackgroundWorker();//中断线程加载大图用于提量响应
            // False skips requeueing decodes here; the storyboard completion at the end of the
            // next swipe restarts loading, either through RunLoaderAsync or through
            // ResetFrameImage(true).
            ResetFrameImage(false);
        }
        /// <summary>
        /// Drag
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GestureListener_DragStarted(object sender, DragStartedGestureEventArgs e)
        {
            if (CanvasImageView.Visibility == Visibility.Collapsed) return;
        }

        private void GestureListener_DragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            // Vertical drags are ignored, so only horizontal movement shifts the canvas; each
            // delta is added to its current Left.
            if (!IsMove) return;
            if (RectangleEnabled.Visibility == Visibility.Visible) return;
            if (e.Direction != Orientation.Horizontal)
            {
                return;
            }
            if (CanvasImageView.Visibility == Visibility.Collapsed) return;
            double left = Canvas.GetLeft(CanvasImageView);
            Canvas.SetLeft(CanvasImageView, left + e.HorizontalChange);
        }
        /// <summary>
        /// Drag End Action
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GestureListener_DragCompleted(object sender, DragCompletedGestureEventArgs e)
        {
            // Consumes the one drag that follows leaving zoom, then re-arms dragging for the next
            // gesture.
            if (!IsMove)
            {
                IsMove = true;
                return;
            }
            if (RectangleEnabled.Visibility == Visibility.Visible) return;
            if (e.Direction != Orientation.Horizontal)
            {
                return;
            }
            if (CanvasImageView.Visibility == Visibility.Collapsed) return;
            double velocity = e.HorizontalVelocity;//当前移动速度            
            // Both measures must be small to snap back: velocity 80 with change -60 returns to the
            // middle, while velocity 500 with change -40 still pages.
            if (Math.Abs(velocity) < KMinMoveLen && Math.Abs(e.HorizontalChange) < KMinMoveLen)
            {
                ScrollTo(TScrollMode.EBack, velocity);
            }
            else
            {
                // A positive change is a drag to the right, which reveals the left frame and so
                // the previous item; at index 0 it snaps back.
                if (e.HorizontalChange > 0)
                {
                    //滚动到上一页                
                    if (IsValidIndex(CurItemIndex - 1))
                    {
                        ScrollTo(TScrollMode.EPreview, velocity);
                    }
                    else
                    {
                        ScrollTo(TScrollMode.EBack, velocity);
                    }
                }
                else
                {
                    //滚动到下一页                
                    if (IsValidIndex(CurItemIndex + 1))
                    {
                        // Checked before paging, so with Count 20 the request fires on swipes from
                        // index 15 onward.
                        if (ZoomViewModel.Count - CurItemIndex <= KDistanceNum && LoadNext != null)
                        {
                            LoadNext(null, null);
                        }
                        ScrollTo(TScrollMode.ENext, velocity);
                    }
                    else
                    {
                        ScrollTo(TScrollMode.EBack, velocity);
                        // Reached only at the last item, after the snap-back animation has
                        // started.
                        if (IsNotify && !notifyMsg)
                        {
                            notifyMsg = true;
                            Helper.ShowToastPrompt(StringResources.STRING_LOAD_COMPLETE_MSG);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Write-only switch for the dimming overlay; while it is visible, the gesture handlers
        /// return early. Enabling also sends a DoubleClick to an active zoom control.
        /// </summary>
        public bool CtrlEnabled
        {
            set
            {
                if (value)
                {
                    RectangleEnabled.Visibility = Visibility.Visible;
                    Storyboard sbenabled = new Storyboard();
                    // The overlay becomes visible first and then fades its opacity toward 0.5.
                    sbenabled.Children.Add(DAHelper.Create(RectangleEnabled, 0.3, 0.5, new PropertyPath(UIElement.OpacityProperty)));
                    sbenabled.Begin();
                    if (CanvasZoomControl.Visibility == Visibility.Visible)
                    {
                        CanvasZoomControl.DoubleClick();
                    }
                }
                else
                {
                    Storyboard sbenabled = new Storyboard();
                    sbenabled.Children.Add(DAHelper.Create(RectangleEnabled, 0.3, 0.0, new PropertyPath(UIElement.OpacityProperty)));
                    sbenabled.Begin();
                    // Subscribing after Begin still works because the fade finishes later; the
                    // rectangle collapses only then, so it keeps blocking input until the fade
                    // ends.
                    sbenabled.Completed += new EventHandler(sbenabled_Completed);
                }
            }
        }
        void sbenabled_Completed(object sender, EventArgs e)
        {
            RectangleEnabled.Visibility = Visibility.Collapsed;
        }

        #endregion
        #region Scroll
        /// <summary>
        /// 滚动动画
        /// </summary>
        //===================分页动作=========================
        public void ScrollTo(TScrollMode scrollMode, double velocity)
        {
            // Canvas Left -485 centers the middle frame, -970 shows the right frame and 0 shows
            // the left, so the frames are 485 units apart.
            ScrollMode = scrollMode;
            double destLeft = 0;
            switch (scrollMode)
            {
                case TScrollMode.EBack: destLeft = -485; break;
                // The counters change when the animation starts, so a swipe interrupted by a touch
                // still counts.
                case TScrollMode.ENext: dStatisticsNext++; destLeft = -970; break;
                case TScrollMode.EPreview: dStatisticsPreview++; destLeft = 0; break;
            }

            //计算左右移动动作的时长，分为两种情况。1.平时的手势操作 2.连续操作；慢速拖动不超过KMoveTimeSpan
            double duration = velocity == 0 ? KMoveTimeSpan : Math.Min(KMoveTimeSpan, Math.Abs(Canvas.GetLeft(CanvasImageView) - destLeft) / Math.Abs(velocity));
            // One storyboard is reused, so Completed is subscribed only once; a running animation
            // is stopped and its children cleared before the new one is added.
            if (storyBoardOperator == null)
            {
                storyBoardOperator = new Storyboard();
                storyBoardOperator.Completed += new EventHandler(Storyboard_Completed);
            }
            else
            {
                storyBoardOperator.Stop();
                storyBoardOperator.Children.Clear();
            }
            storyBoardOperator.Children.Add(DAHelper.Create(CanvasImageView, duration, destLeft, new PropertyPath(Canvas.LeftProperty)));
            storyBoardOperator.Begin();
        }
        /// <summary>
        /// 当动画到达终点时，重置imagecontrol图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Storyboard_Completed(object sender, EventArgs e)
        {
            // A snap-back leaves the index unchanged and only restarts the loader that the touch
            // cancelled. A page change goes through ResetFrameImage(true), which moves the index
            // and requeues decodes.
            if (ScrollMode == TScrollMode.EBack)
            {
                if (ImageEngine.IsLoaderBusy()) return;
                ImageEngine.RunLoaderAsync();
            }
            else
            {
                ResetFrameImage(true);
            }
        }
        #endregion

        #region Load Images Methods
        /// <summary>
        /// 初始化ImageFrameGroup对象
        /// </summary>
        public void UpdateFrameImage()
        {
            // Fills all three frames from the items at CurItemIndex-1, CurItemIndex and
            // CurItemIndex+1, preferring OrignBitmap over ImageBitmap; a missing neighbour gets a
            // placeholder image. With a null list nothing changes.
            if (ZoomViewModel == null) return;
            //将放大选项看mid视图渲染到grid容器        
            //未缩放之前默认是使用vertical进行缩放，默认是0，等于listbox使用top方式加载，只有小图才使用此方式
            if (!IsScale && MidListBox != null)
            {//将视图还原位置
                // In strip mode a new middle image would otherwise open at the previous image's
                // scroll position, so every scroll viewer inside the list is reset to the top.
                var scrollViewers = VisualTreeFinder.GetVisualChildCollection<ScrollViewer>(MidListBox);
                foreach (var item in scrollViewers)
                {
                    item.ScrollToVerticalOffset(0);
                }
            }
            // MidFrame is typed WriteableBitmap, so the fallback ImageBitmap is cast with as and
            // yields null when it is some other image type.
            FrameGroup.MidFrame = ZoomViewModel[CurItemIndex].OrignBitmap is WriteableBitmap ? ZoomViewModel[CurItemIndex].OrignBitmap as WriteableBitmap : ZoomViewModel[CurItemIndex].ImageBitmap as WriteableBitmap;
            if (ZoomViewModel[CurItemIndex].ImageHeight < KScreenHeight)
            {
                FrameGroup.MidVerticalAlignment = VerticalAlignment.Center;
            }
            else
            {
                FrameGroup.MidVerticalAlignment = VerticalAlignment.Top;
            }
            // A zero width means the dimensions are not known yet; the frame keeps its previous
            // size until DecodeEnd or a later call supplies real values.
            if (ZoomViewModel[CurItemIndex].ImageWidth != 0)
            {
                FrameGroup.MidWidth = this.ZoomViewModel[CurItemIndex].ImageWidth;
                FrameGroup.MidHeight = this.ZoomViewModel[CurItemIndex].ImageHeight;
            }
            // Restores the centered offset after an animation to 0 or -970, so the new middle item
            // sits in view while the side frames hold its neighbours.
            Canvas.SetLeft(CanvasImageView, -485);
            if (IsValidIndex(CurItemIndex - 1))
            {
                FrameGroup.LeftFrame = ZoomViewModel[CurItemIndex - 1].OrignBitmap == null ? ZoomViewModel[CurItemIndex - 1].ImageBitmap : ZoomViewModel[CurItemIndex - 1].OrignBitmap;
                if (ZoomViewModel[CurItemIndex - 1].ImageHeight < KScreenHeight)
                {
                    FrameGroup.LeftVerticalAlignment = VerticalAlignment.Center;
                }
                else
                {
                    FrameGroup.LeftVerticalAlignment = VerticalAlignment.Top;
                }
                if (ZoomViewModel[CurItemIndex - 1].ImageWidth != 0)
                {
                    FrameGroup.LeftWidth = ZoomViewModel[CurItemIndex - 1].ImageWidth;
                    FrameGroup.LeftHeight = ZoomViewModel[CurItemIndex - 1].ImageHeight;
                }
            }
            else
            {
                FrameGroup.LeftFrame = new BitmapImage(new Uri("/Resources/Images/left.jpg", UriKind.Relative));//显示左边占位符
            }
            if (IsValidIndex(CurItemIndex + 1))
            {
                FrameGroup.RightFrame = ZoomViewModel[CurItemIndex + 1].OrignBitmap == null ? ZoomViewModel[CurItemIndex + 1].ImageBitmap : ZoomViewModel[CurItemIndex + 1].OrignBitmap;//显示大图
                if (ZoomViewModel[CurItemIndex + 1].ImageHeight < KScreenHeight)
                {
                    FrameGroup.RightVerticalAlignment = VerticalAlignment.Center;
                }
                else
                {
                    FrameGroup.RightVerticalAlignment = VerticalAlignment.Top;
                }
                if (ZoomViewModel[CurItemIndex + 1].ImageWidth != 0)
                {
                    FrameGroup.RightWidth = ZoomViewModel[CurItemIndex + 1].ImageWidth;
                    FrameGroup.RightHeight = ZoomViewModel[CurItemIndex + 1].ImageHeight;
                }
            }
            else
            {
                FrameGroup.RightFrame = new BitmapImage(new Uri("/Resources/Images/right.jpg", UriKind.Relative));//显示右边占位符
            }
        }
        /// <summary>
        ///每次翻页后将对应控件的图片替换成翻页完成后的图片
        /// </summary>   
        public void ResetFrameImage(bool updateDecodeList)
        {
            // EBack means no page change is pending, so the index and frames stay as they are.
            if (ScrollMode == TScrollMode.EBack) return;
            // Stopping an animation that is still running keeps its Completed from firing and
            // running this method a second time for the same swipe.
            if (storyBoardOperator != null && storyBoardOperator.GetCurrentState() != ClockState.Stopped)
            {
                storyBoardOperator.Stop();
            }
            // The bounds checks stop the index at either end even if a stale mode arrives.
            if (ScrollMode == TScrollMode.ENext && CurItemIndex < ZoomViewModel.Count - 1)
            {
                CurItemIndex++;
            }
            else if (ScrollMode == TScrollMode.EPreview && CurItemIndex > 0)
            {
                CurItemIndex--;
            }
            // The mode is cleared before the frames are rebuilt, so a later call caused by the
            // same swipe returns at the first check.
            ScrollMode = TScrollMode.EBack;
            UpdateFrameImage();
            if (updateDecodeList) LoadCurImageFrame();
        }              
        /// <summary>
        /// 加载图片
        /// </summary>
        public void LoadCurImageFrame()
        {
            // Clamps the index, drops pending tasks, then queues decodes around the current item,
            // forward first. With index 10 and iMax 6, slots 0 to 2 queue 10, 11 and 12, and slots
            // 3 to 5 give offsets 0, 1 and 2, so 9 and 8 follow. With iMax 4 the order is 10, 11,
            // 9.
            CheckFrameIndexValid();//判断当前Index是否有效                    
            ImageEngine.ClearAllTasks();
            int iMax = ImageEngine.CacheListCount() == 0 ? 4 : KMaxCacheNum;
            for (int i = 0; i < iMax; i++)
            {
                if (i < iMax / 2)
                {
                    if (IsValidIndex(CurItemIndex + i))
                    {
                        // Only items lacking a decoded original are queued, and their flag is
                        // cleared so later checks treat them as pending until the loader reports
                        // back.
                        if (!ZoomViewModel[CurItemIndex + i].IsODecoded || ZoomViewModel[CurItemIndex + i].OrignBitmap == null)
                        {
                            ZoomViewModel[CurItemIndex + i].IsODecoded = false;
                            ImageEngine.AddDecodeTask((ZoomViewModel[CurItemIndex + i]), CurItemIndex + i);
                        }
                    }
                }
                else
                {
                    int offset = (i - iMax / 2);
                    // Offset 0 would be the current item again, which the forward half has already
                    // handled.
                    if (offset != 0 && IsValidIndex(CurItemIndex - offset))
                    {
                        if (!ZoomViewModel[CurItemIndex - offset].IsODecoded || ZoomViewModel[CurItemIndex - offset].OrignBitmap == null)
                        {
                            ZoomViewModel[CurItemIndex - offset].IsODecoded = false;
                            ImageEngine.AddDecodeTask(ZoomViewModel[CurItemIndex - offset], CurItemIndex - offset);
                        }
                    }
                }
            }
            // Can run on the worker thread through DoWork, so the progress bar is changed through
            // the dispatcher; it spins only while the current item has no decoded original.
            if (IsValidIndex(CurItemIndex) && (!ZoomViewModel[CurItemIndex].IsODecoded || ZoomViewModel[CurItemIndex].OrignBitmap == null))
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    ProgressBar.Visibility = Visibility.Visible;
                    ProgressBar.IsIndeterminate = true;
                });
            }
            else
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    ProgressBar.Visibility = Visibility.Collapsed;
                    ProgressBar.IsIndeterminate = false;
                });
            }
            // Starts the loader after the whole queue is built, in the order of the loop above.
            ImageEngine.RunLoaderAsync();
        }
        /// <summary>
        /// 判断图片过度下标是否正确,防止越界
        /// </summary>
        private void CheckFrameIndexValid()
        {
            // Keeps the index within the list; with Count 5 an index of 7 becomes 4.
            if (CurItemIndex < 0) CurItemIndex = 0;
            if (CurItemIndex >= ZoomViewModel.Count)
                CurItemIndex = ZoomViewModel.Count - 1;
        }

        /// <summary>
        /// 判断传入的Index是否有效
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private bool IsValidIndex(int index)
        {
            // Shared bounds check for neighbour lookups: 0 up to Count minus one inclusive.
            if (index >= 0 && index < ZoomViewModel.Count)
            {
                return true;
            }
            return false;
        }
        #endregion
        #region BitMap Match Compile Event
        /// <summary>
        /// 读取图片完成后本地替换显示大图
        /// </summary>
        /// <param name="sender"></param>
        void ImageEngine_ImageDecodeCompleteHandler(object sender)
        {
            // Matches the finished task by reference against the current item, then the next, then
            // the previous; a task for any other item changes no frame. A full garbage collection
            // is forced after each completion.
            if (ZoomViewModel == null) return;
            TaskEntry entry = sender as TaskEntry;
            GC.Collect();
            if (entry.DecodeTask == ZoomViewModel[CurItemIndex])
            {
                //主动发起解码操作                
                if (ZoomViewModel[CurItemIndex].OrignBitmap != null)
                {
                    // The spinner stays on if the decode ended without an original bitmap, while
                    // the middle frame still falls back to ImageBitmap.
                    ProgressBar.Visibility = Visibility.Collapsed;
                    ProgressBar.IsIndeterminate = false;
                }
                FrameGroup.MidFrame = ZoomViewModel[CurItemIndex].OrignBitmap is WriteableBitmap ? ZoomViewModel[CurItemIndex].OrignBitmap as WriteableBitmap : ZoomViewModel[CurItemIndex].ImageBitmap as WriteableBitmap;
            }
            else if (IsValidIndex(CurItemIndex + 1) && entry.DecodeTask == ZoomViewModel[CurItemIndex + 1])
            {   //产生的翻页效果
                FrameGroup.RightFrame = ZoomViewModel[CurItemIndex + 1].OrignBitmap == null ? ZoomViewModel[CurItemIndex + 1].ImageBitmap : ZoomViewModel[CurItemIndex + 1].OrignBitmap;
            }
            else if (IsValidIndex(CurItemIndex - 1) && entry.DecodeTask == ZoomViewModel[CurItemIndex - 1])
            {
                FrameGroup.LeftFrame = ZoomViewModel[CurItemIndex - 1].OrignBitmap == null ? ZoomViewModel[CurItemIndex - 1].ImageBitmap : ZoomViewModel[CurItemIndex - 1].OrignBitmap;
            }
        }             
        #endregion   
        #endregion
        #region Scale&Move
        /// <summary>
        /// 停止后台所有线程操作
        /// </summary>
        private void StopAllBackgroundWorker()
        {
            // Cancels both the loader and the frame worker, and each is cancelled only if it is
            // currently busy.
            if (ImageEngine != null && ImageEngine.IsLoaderBusy())
            {
                ImageEngine.CancelAsync();//中断线程加载大图                 
            }
            if (BackgroundThread != null && BackgroundThread.IsBusy)
            {//中断缩放控件的后台线程
                BackgroundThread.CancelAsync();
            }
        }
        #region Zoom Operator
        //=================双击图片事件，带动画缩小图片，并刷新为小图===============
        void ImageReload(TScrollMode Mode)
        {
            // Called by the zoom control with a scroll mode. It returns to the pager and applies
            // the page change through ResetFrameImage, which does nothing for EBack.
            IsMove = false;//禁止双击屏幕后的移动动作
            ActiveZoomCanvasControl(false);//启用缩放功能图片功能                   
            ScrollMode = Mode;
            ResetFrameImage(true);
        }
        void HandleScale()
        {
            // Returns from zoom to the pager without a page change, restarting the loader if it is
            // idle.
            ActiveZoomCanvasControl(false);
        }
        #endregion
        /// <summary>
        /// 改变状态
        /// </summary>
        public void ChangeMsgTipState()
        {

        }
        #endregion
        #region ImageFrameGroup
        /// <summary>
        /// Bindable state for the three frames: an image source, alignment, width and height for
        /// each. Every setter raises change notification with its own property name so the XAML
        /// bindings refresh.
        /// </summary>
        public class ImageFrameGroup : PropertyChangedEx
        {
            private VerticalAlignment _leftverticalalignment;
            private VerticalAlignment _midverticalalignment;
            private VerticalAlignment _rightverticalalignment;
            public VerticalAlignment LeftVerticalAlignment
            {
                get { return _leftverticalalignment; }
                set
                {
                    _leftverticalalignment = value;
                    NotifyPropertyChanged("LeftVerticalAlignment");
                }
            }
            public VerticalAlignment MidVerticalAlignment
            {
                get { return _midverticalalignment; }
                set
                {
                    _midverticalalignment = value;
                    NotifyPropertyChanged("MidVerticalAlignment");
                }
            }
            public VerticalAlignment RightVerticalAlignment
            {
                get { return _rightverticalalignment; }
                set
                {
                    _rightverticalalignment = value;
                    NotifyPropertyChanged("RightVerticalAlignment");
                }
            }

            private double _leftwidth;
            private double _leftheight;
            private double _midwidth;
            private double _midheight;
            private double _rightwidth;
            private double _rightheight;
            public double LeftWidth
            {
                get { return _leftwidth; }
                set
                {
                    _leftwidth = value;
                    NotifyPropertyChanged("LeftWidth");
                }
            }
            public double LeftHeight
            {
                get { return _leftheight; }
                set
                {
                    _leftheight = value;
                    NotifyPropertyChanged("LeftHeight");
                }
            }
            public double MidWidth
            {
                get { return _midwidth; }
                set
                {
                    _midwidth = value;
                    NotifyPropertyChanged("MidWidth");
                }
            }
            public double MidHeight
            {
                get { return _midheight; }
                set
                {
                    _midheight = value;
                    NotifyPropertyChanged("MidHeight");
                }
            }
            public double RightWidth
            {
                get { return _rightwidth; }
                set
                {
                    _rightwidth = value;
                    NotifyPropertyChanged("RightWidth");
                }
            }
            public double RightHeight
            {
                get { return _rightheight; }
                set
                {
                    _rightheight = value;
                    NotifyPropertyChanged("RightHeight");
                }
            }
            private ImageSource _leftFrame;
            private WriteableBitmap _midFrame;
            private List<System.Windows.Controls.Image> _midstackpanel;
            private ImageSource _rightFrame;
            /// <summary>
            /// 设置为true则直接绑定中间图片，否则将中间图片分段加载到列表中
            /// </summary>
            public bool IsScale { get; set; }
            /// <summary>
            /// Strip height in pixels; a taller middle bitmap is cut into strips of this height for
            /// the list box.
            /// </summary>
            private int KMaxImageHeight = 2000;
            public ImageSource LeftFrame
            {
                get { return _leftFrame; }
                set
                {
                    // Assigning the same source again raises no notification.
                    if (_leftFrame == value)
                    {
                        return;
                    }
                    _leftFrame = value;
                    NotifyPropertyChanged("LeftFrame");
                }
            }
            public WriteableBitmap MidFrame
            {
                get { return _midFrame; }
                set
                {
                    // An unchanged bitmap returns here, so switching IsScale does not rebuild
                    // strips for the bitmap already shown.
                    if (_midFrame == value)
                    {
                        return;
                    }
                    _midFrame = value;
                    // Scale mode notifies MidFrame for the single bound Image. Strip mode raises
                    // no MidFrame change and publishes only the strip list.
                    if (IsScale)
                    {
                        NotifyPropertyChanged("MidFrame");
                    }
                    else
                    {
                        //summit stack panel
                        List<Image> strips = new List<Image>();
                        // A null bitmap publishes an empty list, which empties the middle list
                        // box.
                        if (value == null) { MidStackPanel = strips; return; }
                        Image image = new Image();
                        image.Source = value;
                        // prevent the image container event conflict
                        image.SetValue(TiltEffect.TiltEffect.SuppressTiltProperty, true);
                        if (!IsScale)
                        {
                            image.Stretch = Stretch.None;
                        }
                        // Bitmaps up to 2000 pixels tall are shown as the single image; only
                        // taller ones are sliced.
                        if (_midFrame.PixelHeight > KMaxImageHeight)
                        {
                            // i marks the end row of each strip. For a height of 4500, i takes
                            // 2000 and 4000, giving full strips that start at rows 0 and 2000. At
                            // i=6000 the length becomes 4500-2000*2=500 with offset -4000, and the
                            // loop stops at 8000.
                            for (int i = KMaxImageHeight; i < _midFrame.PixelHeight + KMaxImageHeight; i += KMaxImageHeight)
                            {
                                int len = KMaxImageHeight;
                                if (i > _midFrame.PixelHeight)
                                {
                                    len = _midFrame.PixelHeight - KMaxImageHeight * (i / KMaxImageHeight - 1);
                                }
                                TranslateTransform tt = new TranslateTransform();
                                // Shifting the source up by the strip's start row puts that row at
                                // the top of the strip bitmap, so Render captures only rows from
                                // i-2000 onward.
                                tt.Y = -(i - KMaxImageHeight);
                                WriteableBitmap bitmap = new WriteableBitmap(_midFrame.PixelWidth, len > KMaxImageHeight ? len - KMaxImageHeight : len);
                                bitmap.Render(image, tt);
                                // Invalidate makes the rendered pixels visible before the bitmap
                                // is used as a source.
                                bitmap.Invalidate();
                                Image newimage = new Image();
                                newimage.Source = bitmap;
                                newimage.Width = bitmap.PixelWidth;
                                newimage.Height = bitmap.PixelHeight;
                                newimage.SetValue(TiltEffect.TiltEffect.SuppressTiltProperty, true);
                                strips.Add(newimage);
                            }
                        }
                        else
                        {
                            strips.Add(image);
                        }
                        MidStackPanel = strips;
                    }
                }
            }
            /// <summary>
            /// Strip list bound by the ListBox that the IsScale setter creates when IsScale is
            /// false; every assignment raises a notification, even for the same list.
            /// </summary>
            public List<System.Windows.Controls.Image> MidStackPanel
            {
                get
                {
                    return _midstackpanel;
                }
                set
                {
                    _midstackpanel = value;
                    NotifyPropertyChanged("MidStackPanel");
                }
            }
            public ImageSource RightFrame
            {
                get { return _rightFrame; }
                set
                {
                    // Assigning the same source again raises no notification.
                    if (_rightFrame == value)
                    {
                        return;
                    }
                    _rightFrame = value;
                    NotifyPropertyChanged("RightFrame");
                }
            }
        }
        #endregion
    }
}
