/*
 * Shows one image that the user can zoom and drag, keeping its scale and offset in the
 * CompositeTransform of the single Image inside GridImage. A drag moves the image while its offset
 * stays within half the scaled image size. A drag that would pass a horizontal edge raises
 * ImageReload instead. When a drag ends, a DispatcherTimer pulls the image back toward its bounds,
 * halving the gap on each tick, and raises ScaleSmall once it settles at a scale under 1.05.
 * CheckScale animates a scale outside 1..5 back into range, and DoubleClick toggles between 1 and
 * 5; ending at 1 clears the image and raises ScaleSmall.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using SeldaDex._0.EngineLib;
using SeldaDex._0.ViewModels;
using System.Net.NetworkInformation;
using SeldaDex._0.EnumLib;
using System.IO;
using Microsoft.Phone.BackgroundTransfer;
using System.Windows.Resources;
using Microsoft.Phone.Controls;
using System.Windows.Threading;
namespace SeldaDex._0.CustomCtrl
{
    public partial class CustomZoomCtrl : UserControl
    {
        /// <summary>
        /// CheckScale clamps to this range, and KMaxScale is also the zoom-in target of
        /// DoubleClick.
        /// </summary>
        private const double KMaxScale = 5;
        private const double KMinScale = 1;
        private const double KScaleTimeSpan = 0.2; //放大、缩小的时间
        /// <summary>
        /// TimerTick subtracts these from half the scaled image size to get the largest offset it
        /// leaves alone. They are half of the 480 and 800 limits used there.
        /// </summary>
        public const double KMaxOffsetWidth = 240;
        public const double KMaxOffsetHeight = 400;
         /// <summary>
         /// TimerTick widens the vertical bound by this amount when TranslateY is positive and
         /// narrows it when TranslateY is zero or negative.
         /// </summary>
         private const double KOffSetTransformY = 36;
        public delegate void ScaleScrollEvent();
        public delegate void ImageReLoadEvent(TScrollMode mode);

        #region gets
        public CustomZoomCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads ScaleX only, and the setter writes both axes so zoom stays uniform. With no image
        /// loaded, transform hands back a throwaway object, so a set has no visible effect.
        /// </summary>
        public double ImageScale
        {
            get
            {
                return transform.ScaleX;
            }
            set
            {
                transform.ScaleX = transform.ScaleY = value;
            }
        }

        /// <summary>
        /// Worked cases: a scale of 6.2 animates to 5 over 0.2 s, 0.7 animates to 1, and 3 is left
        /// unchanged.
        /// </summary>
        public void CheckScale()
        {
            double endValue = ImageScale;
            if (ImageScale > KMaxScale)
            {
                endValue = KMaxScale;
            }
            if (ImageScale < KMinScale)
            {
                endValue = KMinScale;
            }
            // A storyboard is started only when a clamp changed the value, so in-range scales are
            // never animated.
            if (endValue != ImageScale)
            {
                Storyboard sb = new Storyboard();
                sb.Children.Add(DAHelper.Create(transform, KScaleTimeSpan, endValue, new PropertyPath(CompositeTransform.ScaleXProperty)));
                sb.Children.Add(DAHelper.Create(transform, KScaleTimeSpan, endValue, new PropertyPath(CompositeTransform.ScaleYProperty)));
                sb.Begin();
            }
        }

        /// <summary>
        /// A non-null value replaces whatever GridImage held with a fresh Image at scale 1. A null
        /// value is ignored, so the previous image stays.
        /// </summary>
        public ImageSource ImageSource
        {
            set
            {
                if (value != null)
                {
                    Image newImage = new Image();
                    newImage.Source = value;
                    // BitmapCache lets scale and translate changes reuse a cached bitmap of the
                    // image instead of redrawing it on each drag frame.
                    newImage.CacheMode = new BitmapCache();
                    CompositeTransform ct = new CompositeTransform();
                    ct.ScaleX = ct.ScaleY = 1;
                    newImage.RenderTransform = ct;
                    // Scaling around the centre is why the drag and snap-back bounds are based on
                    // half the scaled width and height.
                    newImage.RenderTransformOrigin = new Point(0.5, 0.5);
                    GridImage.Children.Clear();
                    GridImage.Children.Add(newImage);
                    Canvas.SetZIndex(this, 10);
                }
            }
        }

        /// <summary>
        /// Used by every zoom and pan step. When GridImage is empty it returns a new unattached
        /// transform on each call, so reads give scale 1 and offset 0, and writes are lost.
        /// </summary>
        public CompositeTransform transform
        {
            get
            {
                if (GridImage.Children.Count > 0)
                {
                    return GridImage.Children[0].RenderTransform as CompositeTransform;
                }
                return new CompositeTransform();
            }
        }
        /// <summary>
        /// When GridImage is empty this is a new Image with an ActualWidth and ActualHeight of 0,
        /// so the bounds math sees a size of zero.
        /// </summary>
        private Image ImageEntry
        {
            get
            {
                if (GridImage.Children.Count > 0)
                {
                    return GridImage.Children[0] as Image;
                }
                return new Image();
            }
        }
        private DispatcherTimer _dispTimer;

        #endregion

        #region functions
        /// <summary>
        /// Example: width 480 at scale 2 gives maxOffset_x = 480/2*2 - 240 = 240. With TranslateX
        /// at 300, exceedValue is (300-240)/2 = 30 and TranslateX becomes 270, then 255 on the next
        /// tick, and so on. The stop flag is taken before the step, once the rounded gap reaches 0.
        /// </summary>
        private void TimerTick(object sender, EventArgs e)
        {
            bool stopXMove = false;
            bool stopYMove = false;
            double maxOffset_x = ImageEntry.ActualWidth / 2 * transform.ScaleX - KMaxOffsetWidth;
            double maxOffset_y = ImageEntry.ActualHeight / 2 * transform.ScaleX - KMaxOffsetHeight;
            // Example: height 800 at scale 2 gives 400, which becomes 436 while TranslateY is
            // positive and 364 otherwise.
            maxOffset_y = transform.TranslateY > 0 ? maxOffset_y + KOffSetTransformY : maxOffset_y - KOffSetTransformY;//向后退的时候再层级调整
            // An image narrower than 480 once scaled is recentred instead: TranslateX goes 100,
            // 50, 25 and so on, and the axis counts as settled once the rounded value is 0.
            if (transform.ScaleX * ImageEntry.ActualWidth < 480)
            {
                transform.TranslateX -= transform.TranslateX / 2;
                stopXMove = Math.Round(Math.Abs(transform.TranslateX)) == 0;
            }
            else if (maxOffset_x < Math.Abs(transform.TranslateX))
            {
                double exceedValue = (Math.Abs(transform.TranslateX) - maxOffset_x) / 2;
                stopXMove = Math.Round(exceedValue) == 0;
                transform.TranslateX = transform.TranslateX > 0 ? transform.TranslateX - exceedValue : transform.TranslateX + exceedValue;
            }
            else
            {
                stopXMove = true;
            }
            if (transform.ScaleX * ImageEntry.ActualHeight < 800)
            {
                transform.TranslateY -= transform.TranslateY / 2;
                stopYMove = Math.Round(Math.Abs(transform.TranslateY)) == 0;
            }
            else if (maxOffset_y < Math.Abs(transform.TranslateY))
            {
                double exceedValue = (Math.Abs(transform.TranslateY) - maxOffset_y) / 2;
                stopYMove = Math.Round(exceedValue) == 0;
                transform.TranslateY = transform.TranslateY > 0 ? transform.TranslateY - exceedValue : transform.TranslateY + exceedValue;
            }
            else
            {
                stopYMove = true;
            }
            // Movement stops only when both axes have settled on the same tick. Only a scale below
            // 1.05 counts as zoomed out.
            if (stopXMove && stopYMove)
            {
                StopTime();
                if (transform.ScaleX < 1.05)
                {
                    if (ScaleSmall != null)
                    {
                        ScaleSmall.Invoke();
                    }
                }
            }
        }
        /// <summary>
        /// The timer and its Tick handler are created once, on first use, so the handler is never
        /// attached twice. Calling this again while the timer runs leaves it running.
        /// </summary>
        public void StartTime()
        {
            if (_dispTimer == null)
            {
                _dispTimer = new DispatcherTimer();
                _dispTimer.Tick += new EventHandler(TimerTick);
            }
            if (!_dispTimer.IsEnabled)
            {
                _dispTimer.Start();
            }
        }
        /// <summary>
        /// Does nothing when the timer was never created or is already stopped.
        /// </summary>
        private void StopTime()
        {
            if (_dispTimer != null && _dispTimer.IsEnabled)
            {
                _dispTimer.Stop();
            }
        }
        /// <summary>
        /// Any scale other than exactly 1 animates to 1, and 1 animates to 5. Both offsets return
        /// to 0 in the same 0.2 s. All exceptions are swallowed.
        /// </summary>
        public void DoubleClick()
        {
            try
            {
                double endValue = 0;
                if (transform.ScaleX != 1)
                {
                    endValue = 1;
                }
                else
                {
                    
                    endValue = KMaxScale;
                }
                Storyboard sb = new Storyboard();
                sb.Children.Add(DAHelper.Create(transform, KScaleTimeSpan, endValue, new PropertyPath(CompositeTransform.ScaleXProperty)));
                sb.Children.Add(DAHelper.Create(transform, KScaleTimeSpan, endValue, new PropertyPath(CompositeTransform.ScaleYProperty)));
                sb.Children.Add(DAHelper.Create(transform, KScaleTimeSpan, 0, new PropertyPath(CompositeTransform.TranslateXProperty)));
                sb.Children.Add(DAHelper.Create(transform, KScaleTimeSpan, 0, new PropertyPath(CompositeTransform.TranslateYProperty)));
                sb.Begin();
                sb.Completed += new EventHandler(storyboard_Completed);
            }
            catch
            {
                // 不处理
            }
        }
       
        /// <summary>
        /// Runs after the DoubleClick animation. Only an exact scale of 1 counts as zoomed out.
        /// After the clear, transform and ImageEntry hand back throwaway objects until ImageSource
        /// is set again.
        /// </summary>
        private void storyboard_Completed(object sender, EventArgs e)
        {
            try
            {
                if (transform.ScaleX == 1)
                {
                    GridImage.Children.Clear();
                    GC.Collect();
                    if (ScaleSmall != null)
                    {
                        ScaleSmall.Invoke();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region 相应
        /// <summary>
        /// Ignores drags that do not start on an Image, and drags while the control is collapsed.
        /// </summary>
        private void GestureListener_DragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            try
            {
                if (!(e.OriginalSource is Image))
                {
                    return;
                }
                if (this.Visibility == Visibility.Collapsed)
                {
                    return;
                }
                // Example: width 480 at scale 1 gives a limit of 240. TranslateX 230 plus a change
                // of 20 is 250, which is not under 240, so ImageReload is raised with EPreview
                // because TranslateX is positive.
                if (ImageEntry.ActualWidth / 2 * transform.ScaleX > Math.Abs(transform.TranslateX + e.HorizontalChange))
                {
                    transform.TranslateX += e.HorizontalChange;
                }
                else
                {
                    if (transform.TranslateX > 0)
                    {
                        ImageReload(TScrollMode.EPreview);
                    }
                    else
                    {
                        ImageReload(TScrollMode.ENext);
                    }
                }
                // The vertical axis has the same limit, but going past it only drops the vertical
                // change and never reloads.
                if (ImageEntry.ActualHeight / 2 * transform.ScaleX > Math.Abs(transform.TranslateY + e.VerticalChange))
                {
                    transform.TranslateY += e.VerticalChange;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Ending a drag starts the snap-back timer.
        /// </summary>
        private void GestureListener_DragCompleted(object sender, DragCompletedGestureEventArgs e)
        {
            StartTime();
        }

        private void GestureListener_DragStarted(object sender, DragStartedGestureEventArgs e)
        {

        }

        private void GestureListener_Flick(object sender, FlickGestureEventArgs e)
        {
        }
        #endregion

        #region events
        /// <summary>
        /// Raised from GestureListener_DragDelta with EPreview when TranslateX is positive and
        /// ENext otherwise.
        /// </summary>
        public ImageReLoadEvent ImageReload;
        /// <summary>
        /// Raised by TimerTick when the image settles below scale 1.05, and by storyboard_Completed
        /// after a zoom-out to exactly 1.
        /// </summary>
        public ScaleScrollEvent ScaleSmall;
        #endregion
    }
}
