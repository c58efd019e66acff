/*
 * Hosts a topic entry whose image is animated on its Opacity property each time the image's size
 * changes.
 */
using Microsoft.Phone.Controls;
using SeldaDex._0.Resources.Strings;
using System.Windows.Controls;
using SeldaDex._0.ViewModels;
using SeldaDex._0.EngineLib;
using System.Windows.Media.Animation;

namespace SeldaDex._0.CustomCtrl
{
    public partial class CustomTopicCtrl : UserControl
    {
        public CustomTopicCtrl()
        {
            InitializeComponent();
        }

        private void ImageEntry_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            Storyboard storyboard = new Storyboard();
            // DAHelper is given the values .4 and 1. A new storyboard is started on every size
            // change.
            DoubleAnimation doubleAnimation = DAHelper.Create(ImageEntry, .4, 1, new System.Windows.PropertyPath(System.Windows.UIElement.OpacityProperty));
            storyboard.Children.Add(doubleAnimation);

            storyboard.Begin();
        }
    }
}
