/*
 * Code-behind of a user control whose only logic loads its XAML layout when it is constructed.
 */
using System.Windows.Controls;

namespace SeldaDex._0.CustomCtrl
{
    /// <summary>
    /// 作品/章节列表项，DataContext 为 CmsResDataModel
    /// </summary>
    public partial class CustomChapterCtrl : UserControl
    {
        public CustomChapterCtrl()
        {
            InitializeComponent();
        }
    }
}
