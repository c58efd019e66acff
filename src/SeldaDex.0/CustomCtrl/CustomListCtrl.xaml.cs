/*
 * Shows a scrolling list of ItemViewModel entries, builds a control for each entry, and
 * coordinates thumbnail decoding, paging and an optional leading ad. AddGridItem stores each entry
 * in ListCtrlViewModel. It then either builds a control in VirtualItemContainer or, when
 * IsVirtualizing is false, lets NoVirtualItemContainer bind the collection, and it queues
 * undecoded thumbnails on the ImageLoader. The first added item hooks the vertical scroll bar,
 * whose position raises LoadNextPage or LoadPrevPage near either end. The scroll visual states
 * pause the loader while scrolling and restart it afterwards. New controls start shifted right and
 * transparent until StartSB or StartTopicSB plays a staggered entrance once.
 */
#region
using SeldaDex._0.EnumLib;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using SeldaDex._0.EngineLib;
using SeldaDex._0.InterFace;
using SeldaDex._0.Model;
using SeldaDex._0.PublicInc;
using SeldaDex._0.ViewModels;
using SeldaDex._0.ViewPages.CMSModule.ViewModles;
#endregion

namespace SeldaDex._0.CustomCtrl {
    public partial class CustomListCtrl : UserControl, ListInterface {
        #region Member

        /// <summary>
        /// TranslateX offset at which new controls wait before the entrance animation slides them
        /// to 0.
        /// </summary>
        public const int KRunDistance = 200;
        /// <summary>
        /// Starting opacity for those controls; the entrance animation raises it to 1.
        /// </summary>
        public const int KCtrlOpacity = 0;
        public const int KRunStoryboardCount = 10;

        /// <summary>
        /// Distance from either end of the vertical scroll bar's range, in scroll-bar value units,
        /// that triggers a page request in ScrollBar_ValueChanged.
        /// </summary>
        private const double KUpdateNextPageDataLen = 10;

        /// <summary>
        /// Setting it true before items are added makes new controls appear at rest and makes
        /// StartSB and StartTopicSB do nothing.
        /// </summary>
        public bool IsStoryboard = false;
        private bool _isshowtip;
        /// <summary>
        /// Set as soon as the ad insertion is queued, so later Loaded events do not insert it
        /// twice; AddWebRes also reads it to tell whether the only entry is the ad.
        /// </summary>
        private bool IsADLoaded;
        public CustomADCtrl adCtrl;

        #endregion

        #region Property

        /// <summary>
        /// When true, Loaded inserts adCtrl as the first list entry, provided the network state is
        /// not TNone.
        /// </summary>
        public bool IsAD { get; set; }
        public TNetworkStates NetworkStates { get; set; }

        #endregion

        #region Event

        public event RoutedEventHandler LoadPrevPage;
        public event RoutedEventHandler LoadNextPage;
        public event ClickGridItemEventHandler ClickGridItem;

        #endregion

        #region Initialize

        public CustomListCtrl() {
            //初始化
            IsScrolling = false;
            NavigateTo = false;
            // Virtualizing mode is the default; ItemContainer then resolves to
            // VirtualItemContainer and AddGridItem builds the controls itself.
            IsVirtualizing = true;
            ImageLoaderEngine = new ImageLoader();
            ListCtrlViewModel = new ObservableCollection<ItemViewModel>();
            InitializeComponent();
            adCtrl = new CustomADCtrl();

            //非拖动状态下执行耗时工作
            Loaded += CustomListCtrl_Loaded;
            Unloaded += CustomListCtrl_Unloaded;
        }

        #endregion

        #region 初始化列表视图控件和执行滚动条事件
        /// <summary>
        /// 列表控件初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CustomListCtrl_Loaded(object sender, RoutedEventArgs e) {
            // If the loader is already running, the handler returns here and skips the ad setup as
            // well; otherwise the background image loader starts each time the control is shown.
            if (ImageLoaderEngine.IsLoaderBusy()) return;//列表控件显示后启动无阻塞图片加载进程
            ImageLoaderEngine.RunLoaderAsync();

            if (IsAD && !IsADLoaded) {
                if (Helper.NetworkStates != TNetworkStates.TNone) {
                    // The ad is set up through the dispatcher, so it is inserted after this
                    // handler returns, while IsADLoaded is already true.
                    Dispatcher.BeginInvoke(() =>
                    {
                        adCtrl.Height = 184;
                        adCtrl.Width = 429.4;
                        adCtrl.HorizontalAlignment = HorizontalAlignment.Left;
                        adCtrl.VerticalAlignment = VerticalAlignment.Top;
                        // The ad hides the tip text through IsShowTip when it raises HiddenTip.
                        adCtrl.HiddenTip += () =>
                        {
                            IsShowTip = false;
                        };
                        // AddWebRes treats a lone entry as this ad, and StartSB skips it by its
                        // type.
                        ItemContainer.Items.Insert(0, adCtrl);//绑定，首条
                        TipCtrl.Visibility = Visibility.Collapsed;
                        adCtrl.LoadAD();
                    });//绑定、加入数据
                    IsADLoaded = true;
                }
                else {
                    // Without network the ad is not inserted and IsADLoaded stays false, so the
                    // next Loaded tries again.
                    NetworkStates = TNetworkStates.TNone;
                }
            }

            BackgroundWorker bwLoadAD = new BackgroundWorker();
            bwLoadAD.DoWork += new DoWorkEventHandler(bwLoadAD_DoWork);
            bwLoadAD.RunWorkerAsync();
        }

        void bwLoadAD_DoWork(object sender, DoWorkEventArgs e)
        {


        }

        #endregion

        #region Image Loader

        /// <summary>
        /// 第一屏面板中，所有的Item都播放Topic面板的Storyboard
        /// </summary>
        public void StartTopicSB() {
            if (IsStoryboard) return;
            var sb = new Storyboard();
            DoubleAnimation da;
            // Suits lists whose entries are controls added directly, as AddTopicItem and
            // AddChapter do; only entries still offset are animated, so entries placed at rest are
            // left alone.
            foreach (UIElement item in VirtualItemContainer.Items) {
                if (item.RenderTransform is CompositeTransform && (item.RenderTransform as CompositeTransform).TranslateX != 0) {
                    da = DAHelper.Create(item.RenderTransform as CompositeTransform, KSBTime, 0, new PropertyPath(CompositeTransform.TranslateXProperty));
                    da.EasingFunction = new CubicEase { EasingMode = EasingMode.EaseInOut };
                    // Each entry starts KSBBeginTime later than the one before it: with 60, the
                    // entry at index 3 begins at 180 ms.
                    da.BeginTime = TimeSpan.FromMilliseconds(VirtualItemContainer.Items.IndexOf(item) * KSBBeginTime);
                    sb.Children.Add(da);

                    // Opacity uses the same timing, so the entry fades in while it slides.
                    da = DAHelper.Create(item, KSBTime, 1, new PropertyPath(OpacityProperty));
                    da.EasingFunction = new CubicEase {EasingMode = EasingMode.EaseInOut};
                    da.BeginTime = TimeSpan.FromMilliseconds(VirtualItemContainer.Items.IndexOf(item) * KSBBeginTime);
                    sb.Children.Add(da);
                }
            }
            sb.Begin();
            // The flag makes both entrance animations run once; items added afterwards are placed
            // at rest by AddWebRes, AddChapter and AddTopicItem.
            IsStoryboard = true;
        }

        /// <summary>
        /// 第一屏UI所有控件播放Storyboard
        /// </summary>
        public void StartSB() {
            if (IsStoryboard) return;
            var sb = new Storyboard();
            double totalBeginTime;
            DoubleAnimation da;

            // Every entry other than the ad is cast to StackPanel, so this expects the horizontal
            // rows built by AddWebRes.
            foreach (UIElement item in VirtualItemContainer.Items) {
                if (item is CustomADCtrl) continue;
                foreach (UIElement item2 in (item as StackPanel).Children) {
                    if (item2.RenderTransform is CompositeTransform && (item2.RenderTransform as CompositeTransform).TranslateX != 0) {
                        // The delay adds the row index and the position inside the row, each
                        // multiplied by KSBBeginTime: row 2, child 1 starts at (2 + 1) × 60 = 180
                        // ms.
                        totalBeginTime = VirtualItemContainer.Items.IndexOf(item) * KSBBeginTime +
                                         (item as StackPanel).Children.IndexOf(item2) * KSBBeginTime;
                        da = DAHelper.Create(item2.RenderTransform as CompositeTransform, KSBTime, 0, new PropertyPath(CompositeTransform.TranslateXProperty));
                        da.EasingFunction = new CubicEase { EasingMode = EasingMode.EaseInOut };
                        da.BeginTime = TimeSpan.FromMilliseconds(totalBeginTime);
                        sb.Children.Add(da);

                        da = DAHelper.Create(item2, KSBTime, 1, new PropertyPath(OpacityProperty));
                        da.EasingFunction = new CubicEase { EasingMode = EasingMode.EaseInOut };
                        da.BeginTime = TimeSpan.FromMilliseconds(totalBeginTime);
                        sb.Children.Add(da);
                    }
                }
            }
            sb.Begin();
            IsStoryboard = true;
        }

        /// <summary>
        /// 列表销毁时销毁线程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CustomListCtrl_Unloaded(object sender, RoutedEventArgs e) {
            // Stops the background loader when the list leaves the visual tree; Loaded starts it
            // again if the control is shown once more.
            ImageLoaderEngine.CancelAsync();
            ImageLoaderEngine.IsCancelled = true;
        }

        /// <summary>
        /// 加载垂直滚动条拖拽状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemContainer_LayoutUpdated(object sender, EventArgs e) {
            //滚动条值预加载
            if (NavigateTo)
                return;
            // AddGridItem also calls this directly with null event args; e is not read.
            List<ScrollBar> verticalBars = VisualTreeFinder.GetVisualChildCollection<ScrollBar>(ItemContainer);
            // The scroll bar is only hooked while the network state is not TNone; NavigateTo turns
            // true once it is hooked, and the early return above then skips all later layout
            // passes.
            if (Helper.NetworkStates != TNetworkStates.TNone) {//允许跳转条件，如果找到垂直滚动条跳出循环
                foreach (var item in verticalBars) {
                    if (item.Orientation == Orientation.Vertical) {
                        NavigateTo = true;
                        // Guarded by NavigateTo, this subscription happens once, so a value change
                        // raises at most one page request.
                        item.ValueChanged += ScrollBar_ValueChanged;
                        break;
                    }
                }
            }

            //滚动条状态改变触发机制
            ScrollViewer scrollView = (ScrollViewer)VisualTreeFinder.FindElementRecursive(ItemContainer, typeof(ScrollViewer));
            if (scrollView != null) {
                // The first visual child of the ScrollViewer carries the ScrollStates visual state
                // group whose transitions report scrolling.
                FrameworkElement fr = VisualTreeHelper.GetChild(scrollView, 0) as FrameworkElement;
                if (fr != null) {
                    VisualStateGroup vg = VisualTreeFinder.FindVisualState(fr, "ScrollStates");
                    if (vg != null) {
                        // Detached first, as this runs on every layout pass until the scroll bar is found.
                        vg.CurrentStateChanging -= ScrollBar_CurrentStateChanging;
                        vg.CurrentStateChanged -= ScrollBar_CurrentStateChanged;
                        vg.CurrentStateChanging += ScrollBar_CurrentStateChanging;
                        vg.CurrentStateChanged += ScrollBar_CurrentStateChanged;
                    }
                }
            }
        }

        /// <summary>
        /// 加载列表前取消加载线程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollBar_CurrentStateChanging(object sender, VisualStateChangedEventArgs e) {
            // Any state change that starts, including the end of a scroll, sets the cancel flag;
            // CurrentStateChanged restarts the loader when the list comes to rest.
            ImageLoaderEngine.IsCancelled = true;//滚动开始取消后台加载线程
        }

        /// <summary>
        /// 列表滚动时关闭后台线程
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollBar_CurrentStateChanged(object sender, VisualStateChangedEventArgs e) {
            // State names are compared by exact, case-sensitive text.
            if (string.Equals(e.NewState.Name, "Scrolling")) {
                IsScrolling = true;//调整列表控件拖动状态
                ImageLoaderEngine.IsCancelled = true;//滚动开始取消后台加载线程
            }
            else if (string.Equals(e.NewState.Name, "NotScrolling")) {
                IsScrolling = false;//调整列表控件拖动状态
                // Restarting is skipped while a previous loader run is still busy, so only one run
                // is started.
                if (ImageLoaderEngine.IsLoaderBusy()) return;
                ImageLoaderEngine.RunLoaderAsync();
            }
        }

        /// <summary>
        /// 滚动条数值预加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e) {
            var scroller = (ScrollBar)sender;
            // Near the bottom the next page is requested and the method returns, so both events
            // are never raised for one change. With Maximum 500, any value from 490 up triggers
            // it, since 490 + 10 >= 500, and each further change inside that zone raises it again.
            if (LoadNextPage != null && scroller.Value + KUpdateNextPageDataLen >= scroller.Maximum) {
                LoadNextPage(sender, e);
                return;
            }
            // Near the top, a value of 10 or less requests the previous page.
            if (LoadPrevPage != null && scroller.Value - KUpdateNextPageDataLen <= 0) {
                LoadPrevPage(sender, e);
            }
        }
        #endregion

        #region List Control Event
        /// <summary>
        /// 点击列表项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CustomGridItem_Tap(object sender, GestureEventArgs e) {
            try {
                // The tapped control's DataContext is the view model set by AddWebRes, AddChapter
                // or AddTopicItem; its position in ListCtrlViewModel is passed along with it.
                ItemViewModel VModel = (sender as FrameworkElement).DataContext as ItemViewModel;
                if (ClickGridItem != null) {
                    ClickGridItem(VModel, ListCtrlViewModel.IndexOf(VModel));
                }
            }
            catch (Exception exception) {

            }
        }
        #endregion

        #region Private Method
        public TCmsType Type { get; set; }

        /// <summary>
        /// Chooses the ListBox that ItemContainer returns; it must be set before the first
        /// AddGridItem, because the switch to NoVirtualItemContainer happens only for the first
        /// item.
        /// </summary>
        public bool IsVirtualizing { get; set; }

        /// <summary>
        /// Becomes true once the vertical scroll bar has been hooked, which stops further lookups
        /// in ItemContainer_LayoutUpdated.
        /// </summary>
        public bool NavigateTo { get; set; }

        public bool IsScrolling { get; set; }

        public ImageLoader ImageLoaderEngine { get; set; }

        public ObservableCollection<ItemViewModel> ListCtrlViewModel { get; set; }

        public bool IsShowTip
        {
            get { return _isshowtip; }
            set
            {
                // The setter touches TipCtrl directly, so unlike SetTip it must run on the UI
                // thread.
                TipCtrl.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                _isshowtip = value;
            }
        }

        /// <summary>
        /// Duration argument passed to DAHelper.Create for each entrance animation.
        /// </summary>
        public double KSBTime = 0.8;
        /// <summary>
        /// Delay in milliseconds between the entrance animations of consecutive entries.
        /// </summary>
        public int KSBBeginTime = 60;//Item之间开始打点时间间隔

        /// <summary>
        /// 当前使用的列表控件
        /// </summary>
        public ListBox ItemContainer {
            get {
                if (IsVirtualizing) return VirtualItemContainer;
                return NoVirtualItemContainer;
            }
        }

        /// <summary>
        /// 更改ItemSource时提示框显示的文字
        /// </summary>
        /// <param name="strMessage">文字内容</param>
        public void SetTip(string strMessage) {
            // Dispatched, so it may be called from a background thread; the text is only assigned
            // when it differs.
            Dispatcher.BeginInvoke(() =>
            {
                if (TipCtrl.Text != strMessage) {
                    TipCtrl.Text = strMessage;
                }
            });
        }

        #endregion

        #region Interface

        /// <summary>
        /// 执行额外的列表加载ImageLoader后台线程
        /// </summary>
        public void RunLoaderAsync() {
            ImageLoaderEngine.RunLoaderAsync();
        }

        /// <summary>
        /// 列表控件中添加Item
        /// </summary>
        /// <param name="item">ViewModel</param>
        /// <param name="last">是否是最后一条</param>
        public void AddGridItem(ItemViewModel item, bool last) {
            // A visible tip is hidden as soon as data arrives.
            if (TipCtrl.Visibility == Visibility.Visible) {
                TipCtrl.Visibility = Visibility.Collapsed;
            }
            if (ListCtrlViewModel.Count == 0) {
                // On the first item the scroll-bar hooks are attached at once instead of waiting
                // for a layout pass.
                ItemContainer_LayoutUpdated(ItemContainer, null);
                if (IsVirtualizing == false) {
                    VirtualItemContainer.Visibility = Visibility.Collapsed;
                    NoVirtualItemContainer.Visibility = Visibility.Visible;
                    // In non-virtualizing mode the ListBox binds to the collection, so later
                    // additions appear through the binding and no controls are built below.
                    NoVirtualItemContainer.ItemsSource = ListCtrlViewModel;
                }
            }
            // The entry is added before AddGridControl runs, so AddWebRes finds it as the last
            // element of ListCtrlViewModel.
            ListCtrlViewModel.Add(item);
            if (IsVirtualizing) AddGridControl(item);
            // Entries already decoded skip the thumbnail decode task.
            if (item.IsDecoded) return;
            //增加后台线程一边解码一遍加入。
            //若ImageLoader已被下一个列表控件占用，会先终止下一个
            ImageLoaderEngine.AddDecodeTask(item, TaskEntry.TDecodeMode.EThumnailMode);
        }

        /// <summary>
        /// 投稿列表的列表样式添加Item
        /// </summary>
        /// <param name="item"></param>
        private void AddTopicItem(ItemViewModel item) {
            CustomTopicCtrl tpCtrl = new CustomTopicCtrl();
            tpCtrl.Tap += new EventHandler<GestureEventArgs>(CustomGridItem_Tap);
            // DataModes other than ETopic and ESoftWare leave the DataContext unset;
            // AddGridControl only routes those two here.
            switch (item.DataMode) {
                case TDataMode.ETopic:
                    tpCtrl.DataContext = item as TopicItemViewModel;
                    break;
                case TDataMode.ESoftWare:
                    tpCtrl.DataContext = item as SoftViewModel;
                    break;
            }
            // Topic items start offset and transparent only until the entrance animation has run;
            // later ones are placed at rest, as in AddWebRes and AddChapter.
            if (IsStoryboard == false) {
                tpCtrl.RenderTransform = new CompositeTransform { TranslateX = KRunDistance };
                tpCtrl.Opacity = KCtrlOpacity;
            }
            ItemContainer.Items.Add(tpCtrl);
        }

        /// <summary>
        /// 分类列表的列表样式添加Item
        /// </summary>
        /// <param name="item"></param>
        private void AddWebRes(ItemViewModel item) {
            CustomGridItem gridItem = new CustomGridItem();
            gridItem.DataContext = item;
            gridItem.Margin = new Thickness(0, 0, 5, 5);
            gridItem.Background = new SolidColorBrush(Colors.White);
            gridItem.Tap += new EventHandler<GestureEventArgs>(CustomGridItem_Tap);
            if (IsStoryboard == false) {
                gridItem.RenderTransform = new CompositeTransform { TranslateX = KRunDistance };
                gridItem.Opacity = KCtrlOpacity;
            }
            if (ItemContainer.Items.Count > 0) {
                // A new row is needed when the list is empty or holds only the ad; otherwise the
                // last entry is a StackPanel row to fill.
                if ((IsAD == false || IsADLoaded == false) || ItemContainer.Items.Count > 1) {//无首条广告控件或接收数据条数大于1，通过在StackPanel中加入Item保证显示效果
                    var panel = ItemContainer.Items[ItemContainer.Items.Count - 1] as StackPanel;
                    // Row capacity uses the width of the entry being added: with width 120, rows
                    // holding 0, 1 or 2 items accept another (0, 120, 240 < 360), and the fourth
                    // item starts a new row, so three fit per row.
                    if (panel.Children.Count * (ListCtrlViewModel[ListCtrlViewModel.Count - 1]).ItemSize().Width < 360) {
                        panel.Children.Add(gridItem);
                    }
                    else {
                        var stackPanel = new StackPanel
                        {
                            Orientation = Orientation.Horizontal
                        };
                        stackPanel.Children.Add(gridItem);
                        ItemContainer.Items.Add(stackPanel);
                    }
                }
                else {
                    //列表中只有首条广告控件，不需要StackPanel前置装饰器
                    var stackPanel = new StackPanel
                    {
                        Orientation = Orientation.Horizontal
                    };
                    stackPanel.Children.Add(gridItem);
                    ItemContainer.Items.Add(stackPanel);
                }
            }
            else {
                //加入列表没有数据的情况下，不需要StackPanel前置装饰器
                var stackPanel = new StackPanel
                {
                    Orientation = Orientation.Horizontal
                };
                stackPanel.Children.Add(gridItem);
                ItemContainer.Items.Add(stackPanel);
            }
        }

        /// <summary>
        /// 分类中旧资源列表的列表样式添加Item
        /// </summary>
        /// <param name="item"></param>
        private void AddChapter(ItemViewModel item) {
            CustomChapterCtrl cpCtrl = new CustomChapterCtrl();
            cpCtrl.Tap += new EventHandler<GestureEventArgs>(CustomGridItem_Tap);
            cpCtrl.DataContext = item;
            if (IsStoryboard == false) {
                cpCtrl.RenderTransform = new CompositeTransform { TranslateX = KRunDistance };
                cpCtrl.Opacity = KCtrlOpacity;
            }

            ItemContainer.Items.Add(cpCtrl);
        }

        /// <summary>
        /// 列表中添加控件
        /// </summary>
        /// <param name="item"></param>
        private void AddGridControl(ItemViewModel item) {
            switch (item.DataMode) {
                case TDataMode.EWebRes:
                    // EWebRes products are shown as chapter controls; any other EWebRes entry,
                    // like any unlisted DataMode, uses the grid row layout.
                    if ((item is CmsResDataModel) && (item as CmsResDataModel).Type == CmsResDataModel.TCmsResType.EProduct)
                        AddChapter(item);
                    else
                        AddWebRes(item);
                    break;
                case TDataMode.ETopic:
                    AddTopicItem(item);
                    break;
                case TDataMode.ESoftWare:
                    AddTopicItem(item);
                    break;
                default:
                    AddWebRes(item);
                    break;
            }
        }

        /// <summary>
        /// 启用控件
        /// </summary>
        bool ListInterface.IsEnabled {
            // A write-only explicit implementation that forwards to the control's own IsEnabled.
            set {
                this.IsEnabled = value;
            }
        }
        #endregion
    }
}
