/*
 * Fades the grid item's image in whenever it opens or changes size. ShowImage builds a new
 * storyboard with an opacity animation from DAHelper.Create, using 0.4 and 1, and starts it. Both
 * handlers go through ShowImage, so a resize replays the fade.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using SeldaDex._0.EngineLib;

namespace SeldaDex._0.CustomCtrl
{
    public partial class CustomGridItem : UserControl
    {

        public CustomGridItem()
        {
            // Required to initialize variables
            InitializeComponent();

        }

        private void ImageEntry_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.ShowImage(sender);
        }

        private void ShowImage(object sender)
        {
            Storyboard sb = new Storyboard();

            DoubleAnimation opacityAnimation = DAHelper.Create(this.ImageEntry, 0.4, 1, new PropertyPath("Opacity"));

            sb.Children.Add(opacityAnimation);
            sb.Begin();
        }
        private void ImageEntry_ImageOpened(object sender, RoutedEventArgs e)
        {
            this.ShowImage(sender);
        }
    }
}
