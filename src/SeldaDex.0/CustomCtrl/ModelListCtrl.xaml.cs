/*
 * Lays items into a list of right- and left-styled template controls, records every item in
 * ListCtrlViewModel and queues a thumbnail decode for each item not yet decoded. On layout passes
 * it hooks the vertical scroll bar once, so that nearing either end raises LoadNextPage or
 * LoadPrevPage. It also hooks the ScrollStates visual group, so image loading is cancelled while
 * the list scrolls and restarted when it stops. Taps on items are reported through ClickGridItem
 * with the item's index in ListCtrlViewModel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Media;
using SeldaDex._0.CustomCtrl;
using SeldaDex._0.ViewModels;
using SeldaDex._0.InterFace;
using SeldaDex._0.EngineLib;
using SeldaDex._0.EnumLib;
using Microsoft.Phone.Controls;
using SeldaDex._0.PublicInc;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace SeldaDex._0.CustomCtrl
{
    public partial class ModelListCtrl : UserControl, ListInterface
    {
        /// <summary>
        /// 更新下一页数据时剩余的长度
        /// </summary>
        private const double KUpdateNextPageDataLen = 60;

        /// <summary>
        /// 是否已挂接滑动条事件
        /// </summary>
        public Boolean NavigateTo
        {
            // Becomes true in ListContainer_LayoutUpdated once ValueChanged is hooked on a
            // vertical scroll bar; from then on that handler returns at once, so the hook is added
            // a single time.
            get;
            set;
        }
        /// <summary>
        /// 是否正在滑动
        /// </summary>
        public Boolean IsScrolling
        {
            // Set from the ScrollStates visual state changes: true on entering Scrolling, false on
            // entering NotScrolling.
            get;
            set;
        }
        /// <summary>
        /// 图片解析对象
        /// </summary>
        public ImageLoader ImageLoaderEngine
        {
            // Created in the constructor; AddGridItem queues thumbnail tasks on it, scrolling sets
            // IsCancelled, and NotScrolling starts it again unless it is already busy.
            get;
            set;
        }
        /// <summary>
        /// 列表数据绑定
        /// </summary>
        public ObservableCollection<ItemViewModel> ListCtrlViewModel
        {
            // Flat list of every added item in the order added, across all template controls; its
            // indices are the ones ClickGridItem reports.
            get;
            set;
        }
        /// <summary>
        /// 加载前一页
        /// </summary>
        public event RoutedEventHandler LoadPrevPage;
        /// <summary>
        /// 加载下一页
        /// </summary>
        public event RoutedEventHandler LoadNextPage;
        /// <summary>
        /// 点击所有Grid列表子项
        /// </summary>
        public event ClickGridItemEventHandler ClickGridItem;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ModelListCtrl()
        {
            this.IsScrolling = false;
            this.NavigateTo = false;

            // Both objects are created before any AddGridItem call, which uses both of them.
            this.ImageLoaderEngine = new ImageLoader();
            this.ListCtrlViewModel = new ObservableCollection<ItemViewModel>();

            InitializeComponent();
        }

        #region ListInterface 接口函数实现
        /// <summary>
        /// 添加数据的接口
        /// </summary>
        /// <param name="item"></param>
        /// <param name="last"></param>
        public void AddGridItem(ItemViewModel item, bool last)
        {
            // The first added item hides the tip that Loaded showed.
            if (this.TipCtrl.Visibility == Visibility.Visible)
            {
                this.TipCtrl.Visibility = Visibility.Collapsed;
            }

            // The last container item is the one that may still have free slots; model stays null
            // when the list is empty or the last item does not implement ModelInterface.
            ModelInterface model = null;
            if (this.ListContainer.Items.Count > 0)
                model = this.ListContainer.Items[this.ListContainer.Items.Count - 1] as ModelInterface;

            // An empty list starts with a right-styled control, which takes the first item as its
            // first slot.
            if (null == model)
            {
                //model布局添加右定义模型
                RightModelCtrl modelctrl = new RightModelCtrl();
                modelctrl.ModelView.AddItemEntry(item, last);
                // Only slot 0 of a new control holds an item here, so only that slot gets the tap
                // handler.
                modelctrl.ModelView.ItemArray[0].Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(ModelListCtrl_Tap);
                this.ListContainer.Items.Add(modelctrl);
            }
            else if (model.ModelView.VisualItemNum >= ModelItemView.KTemplateElemNum)
            {
                // A new left control follows a full right-styled one, and a right control follows a
                // left-styled one, so the two alternate; the left control is always given last = false.
                if (model.ModelView.ModelStyle == ModelItemView.TModelStyle.ERightUpStyle)
                {
                    //model布局添加左定义模型
                    LeftModelCtrl leftmodelctrl = new LeftModelCtrl();
                    leftmodelctrl.ModelView.AddItemEntry(item, false);
                    leftmodelctrl.ModelView.ItemArray[0].Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(ModelListCtrl_Tap);
                    this.ListContainer.Items.Add(leftmodelctrl);
                }
                else
                {
                    //model布局添加右定义模型
                    RightModelCtrl rightmodelctrl = new RightModelCtrl();
                    rightmodelctrl.ModelView.AddItemEntry(item, last);
                    rightmodelctrl.ModelView.ItemArray[0].Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(ModelListCtrl_Tap);
                    this.ListContainer.Items.Add(rightmodelctrl);
                }
            }
            else
            {
                // Otherwise the item goes into the last control, and the slot at index
                // VisualItemNum - 1 is hooked; e.g. with VisualItemNum 3 after the add,
                // ItemArray[2] gets the handler.
                model.ModelView.AddItemEntry(item, last);
                model.ModelView.ItemArray[model.ModelView.VisualItemNum - 1].Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(ModelListCtrl_Tap);
            }

            //添加到绑定列表
            this.ListCtrlViewModel.Add(item);

            //数据是否正在解析
            if (item.IsDecoded) return;
            // Items already decoded are skipped; every other item is queued in thumbnail mode, and
            // whether it runs now depends on the loader state set by scrolling.
            this.ImageLoaderEngine.AddDecodeTask(item, TaskEntry.TDecodeMode.EThumnailMode);
        }

        /// <summary>
        /// 控制数据列表是否可以交互，Picker选择控件消失的时候进行设置
        /// </summary>
        public Boolean IsEnabled
        {
            set
            {
                // Only the vertical scroll bar visibility of ListContainer changes: false sets
                // Disabled and true sets Auto.
                if (!value)
                {
                    this.ListContainer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
                }
                else
                {
                    this.ListContainer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
                }
            }
        }
        /// <summary>
        /// 显示提示提示
        /// </summary>
        public void ShowTip()
        {
            this.TipCtrl.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// 设置图片出处
        /// </summary>
        /// <param name="strTip"></param>
        public void SetTip(string strTip)
        {
            // The text is applied through the UI dispatcher, so SetTip may be called from any
            // thread; the change happens after this method returns.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                this.TipCtrl.Text = strTip;
            });
        }

        #endregion
        /// <summary>
        /// 控件初始化时设置提示栏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModelListCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            // The tip stays visible from load until the first AddGridItem call.
            ShowTip();
        }

        public void StartTopicSB()
        {
            //do nothing
        }

        public void StartSB()
        {
            //do nothing
        }

        /// <summary>
        /// 是否为广告
        /// </summary>
        public Boolean IsAD { get; set; }

        /// <summary>
        /// 核实数据列表滑动状态
        /// </summary>
        private void ListContainer_LayoutUpdated(object sender, EventArgs e)
        {
            // LayoutUpdated fires on every layout pass, so the search stops once the scroll bar is
            // hooked.
            if (this.NavigateTo)
            {
                return;
            }

            // Before the list's template is applied there may be no scroll bar yet; in that case
            // NavigateTo stays false and the search repeats on the next pass.
            List<ScrollBar> scrollbars = PublicInc.VisualTreeFinder.GetVisualChildCollection<ScrollBar>(ListContainer);
            foreach (ScrollBar scrollbar in scrollbars)
            {
                if (Orientation.Vertical == scrollbar.Orientation)
                {
                    this.NavigateTo = true;
                    scrollbar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(ScrollBar_ValueChanged);
                    break;
                }
            }

            // The ScrollViewer's first visual child is the root of its template, which is where
            // the ScrollStates group is looked up.
            ScrollViewer scrollviewer = PublicInc.VisualTreeFinder.FindElementRecursive(ListContainer, typeof(ScrollViewer)) as ScrollViewer;
            if (scrollviewer != null)
            {
                FrameworkElement element = VisualTreeHelper.GetChild(scrollviewer, 0) as FrameworkElement;
                if (element != null)
                {
                    // The ScrollStates group is hooked on every pass until a vertical scroll bar
                    // is found, so the handlers are detached first and attached once.
                    VisualStateGroup visualstategroup = PublicInc.VisualTreeFinder.FindVisualState(element, "ScrollStates");
                    if (visualstategroup != null)
                    {
                        visualstategroup.CurrentStateChanging -= new EventHandler<VisualStateChangedEventArgs>(ScrollBar_CurrentStateChanging);
                        visualstategroup.CurrentStateChanged -= new EventHandler<VisualStateChangedEventArgs>(ScrollBar_CurrentStateChanged);
                        visualstategroup.CurrentStateChanging += new EventHandler<VisualStateChangedEventArgs>(ScrollBar_CurrentStateChanging);
                        visualstategroup.CurrentStateChanged += new EventHandler<VisualStateChangedEventArgs>(ScrollBar_CurrentStateChanged);
                    }
                }
            }
        }
        /// <summary>
        /// 滑动状态栏状态改变之前
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollBar_CurrentStateChanging(object sender, VisualStateChangedEventArgs e)
        {
            // Any change of scroll state first cancels running image loads.
            this.ImageLoaderEngine.IsCancelled = true;
        }
        /// <summary>
        ///  滑动状态栏状态改变之后
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollBar_CurrentStateChanged(object sender, VisualStateChangedEventArgs e)
        {
            // Only the Scrolling and NotScrolling state names are acted on; other state names
            // change nothing.
            if (string.Equals(e.NewState.Name, "Scrolling"))
            {
                this.IsScrolling = true;
                this.ImageLoaderEngine.IsCancelled = true;
            }
            else if (string.Equals(e.NewState.Name, "NotScrolling"))
            {
                this.IsScrolling = false;
                // Loading restarts only when scrolling stops and the loader is idle, so two runs
                // are not started at once.
                if (this.ImageLoaderEngine.IsLoaderBusy())
                    return;
                this.ImageLoaderEngine.RunLoaderAsync();
            }
        }

        /// <summary>
        /// 核实滑动条是否到底部
        /// </summary>
        private void ScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ScrollBar scrollbar = (ScrollBar)sender;
            // Example with Maximum 1000: at Value 945, 945 + 60 = 1005 >= 1000 raises
            // LoadNextPage; at Value 50, 50 - 60 = -10 <= 0 raises LoadPrevPage. The next-page
            // check wins when both match, and either event fires again on each value change inside
            // its 60-unit band.
            if (this.LoadNextPage != null && scrollbar.Value + KUpdateNextPageDataLen >= scrollbar.Maximum)
            {
                this.LoadNextPage(sender, e);
            }
            else if (this.LoadPrevPage != null && scrollbar.Value - KUpdateNextPageDataLen <= 0)
            {
                this.LoadPrevPage(sender, e);
            }
        }

        /// <summary>
        /// CMS类型
        /// </summary>
        public TCmsType Type { get; set; }

        /// <summary>
        /// 点击Grid列表项处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModelListCtrl_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            try
            {
                // Any exception here, such as a sender that is not a CustomGridItem leaving item
                // null, is caught and the tap is ignored.
                CustomGridItem item = sender as CustomGridItem;
                ItemViewModel model = item.DataContext as ItemViewModel;
                if (null != this.ClickGridItem)
                {
                    // IndexOf returns -1 when the item is not in ListCtrlViewModel.
                    this.ClickGridItem(model,this.ListCtrlViewModel.IndexOf(model));
                }
            }
            catch (Exception)
            {

            }
        }
    }

}
