/*
 * Code-behind of a user control that only loads its XAML layout when it is constructed.
 */
using System.Windows.Controls;

namespace SeldaDex._0.CustomCtrl
{
    /// <summary>
    /// 退出提示框
    /// </summary>
    public partial class CustomExitPopCtrl : UserControl
    {
        public CustomExitPopCtrl()
        {
            InitializeComponent();
        }
    }
}
