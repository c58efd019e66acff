/*
 * Shows any element full screen: Show adds the element to ContentGrid, sizes this control to
 * AppValue.ScreenSize and opens a new Popup that holds it. Close shuts that popup and empties the
 * grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using SeldaDex._0.PublicInc;

namespace SeldaDex._0.CustomCtrl
{
    /// <summary>
    /// 全屏弹出层。内容放在三层Grid的最里层，PopManage.GetPop 依此找到容器
    /// </summary>
    public partial class PopupCotainer : UserControl
    {
        private Popup _Popup;

        public PopupCotainer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 显示弹出内容
        /// </summary>
        public void Show(FrameworkElement content)
        {
            ContentGrid.Children.Add(content);
            Width = AppValue.ScreenSize.Width;
            Height = AppValue.ScreenSize.Height;

            _Popup = new Popup();
            _Popup.Child = this;
            _Popup.IsOpen = true;
        }

        /// <summary>
        /// 关闭弹出层
        /// </summary>
        public void Close()
        {
            // A Close before any Show finds no popup, but the grid is still cleared.
            if (_Popup != null)
            {
                _Popup.IsOpen = false;
            }
            ContentGrid.Children.Clear();
        }
    }
}
