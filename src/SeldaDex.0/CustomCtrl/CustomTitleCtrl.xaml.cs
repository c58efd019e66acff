/*
 * A user control whose Text property reads and writes the txtTitle text block of its loaded XAML
 * layout, with no separate copy of the title.
 */
using System.Windows.Controls;

namespace SeldaDex._0.CustomCtrl
{
    /// <summary>
    /// 页面标题
    /// </summary>
    public partial class CustomTitleCtrl : UserControl
    {
        public CustomTitleCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 标题文字
        /// </summary>
        public string Text
        {
            get { return txtTitle.Text; }
            set { txtTitle.Text = value; }
        }
    }
}
