/*
 * Builds Storyboards of DoubleAnimations for page entry and exit, item save and delete effects,
 * and horizontal scrolling of a page title. Create is the shared factory used by every builder. It
 * sets the duration in seconds, the target object, the property path and the end value. The
 * navigation builders also reset the element's opacity or RenderTransform before returning, so
 * they should run right before Begin is called. The storyboards are returned unstarted for the
 * caller to begin.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace SeldaDex._0.EngineLib
{
    public class DAHelper
    {
        public static Storyboard OnNavigatedToSB(DependencyObject obj)
        {
            // Uses a default entry duration of 0.4 seconds.
            return OnNavigatedToSB(obj, 0.4);
        }

        public static Storyboard OnNavigatedToSB(DependencyObject obj, double time)
        {
            const double TargetValue = 1;
            (obj as UIElement).Opacity = 0.1;
            (obj as UIElement).RenderTransform = new CompositeTransform { TranslateY = 200 };
            // The transform is read back so the slide animation targets the exact
            // CompositeTransform instance that replaced any earlier RenderTransform.
            var transform = (obj as System.Windows.UIElement).RenderTransform as CompositeTransform;
            Storyboard sb = new Storyboard();
            DoubleAnimation da;


            // This animation targets the transform object rather than the element, and slides from
            // the preset 200 pixels down back to 0.
            da = Create(transform, time, 0, new PropertyPath(CompositeTransform.TranslateYProperty));
            da.EasingFunction = new CubicEase
            {
                EasingMode = EasingMode.EaseOut
            };
            sb.Children.Add(da);


            // The fade runs from the preset 0.1 to fully opaque over the same duration, so the
            // element rises and fades in together.
            da = Create(obj, time, TargetValue, new PropertyPath("Opacity"));
            da.EasingFunction = new CubicEase
            {
                EasingMode = EasingMode.EaseOut
            };
            sb.Children.Add(da);

            return sb;
        }

        public static Storyboard OnNavigatedFromSB(DependencyObject obj)
        {
            var time = 0.2;
            (obj as UIElement).RenderTransform = new CompositeTransform();
            var transform = (obj as UIElement).RenderTransform as CompositeTransform;
            Storyboard sb = new Storyboard();
            DoubleAnimation da;

            // The element moves 200 pixels down while fading to 0 over 0.2 seconds, which mirrors
            // the entry animation.
            da = Create(transform, time, 200, new PropertyPath(CompositeTransform.TranslateYProperty));
            da.EasingFunction = new CubicEase
            {
                EasingMode = EasingMode.EaseOut
            };
            sb.Children.Add(da);

            da = Create(obj, time, 0, new PropertyPath("Opacity"));
            da.EasingFunction = new CubicEase
            {
                EasingMode = EasingMode.EaseOut
            };
            sb.Children.Add(da);

            return sb;
        }

        public static DoubleAnimation Create(DependencyObject Dependobj, double timespan, double To, PropertyPath property)
        {
            try
            {
                DoubleAnimation da = new DoubleAnimation();
                // The value is in seconds, e.g. 0.35 gives a 350 ms animation.
                da.Duration = new Duration(TimeSpan.FromSeconds(timespan));
                Storyboard.SetTarget(da, Dependobj);
                Storyboard.SetTargetProperty(da, property);
                da.To = To;
                return da;
            }
            catch (Exception)
            {
                // On any exception the caller still gets an animation, but with no target,
                // property or To value set.
                return new DoubleAnimation();
            }

        }

        /// <summary>
        /// All paths except the last name CompositeTransform properties, so Dependobj must be a
        /// CompositeTransform for them to resolve. Over 0.5 seconds it rotates 45 degrees, halves
        /// in size and moves 100 right and 500 down, while OpDependobj fades out.
        /// </summary>
        public static Storyboard SaveStoryboard(DependencyObject Dependobj, DependencyObject OpDependobj)
        {
            double timespan = 0.5;

            Storyboard sb = new Storyboard();
            sb.Children.Add(Create(Dependobj, timespan, 45d, new PropertyPath(CompositeTransform.RotationProperty)));
            sb.Children.Add(Create(Dependobj, timespan, 0.5d, new PropertyPath(CompositeTransform.ScaleXProperty)));
            sb.Children.Add(Create(Dependobj, timespan, 0.5d, new PropertyPath(CompositeTransform.ScaleYProperty)));
            sb.Children.Add(Create(Dependobj, timespan, 100d, new PropertyPath(CompositeTransform.TranslateXProperty)));
            sb.Children.Add(Create(Dependobj, timespan, 500d, new PropertyPath(CompositeTransform.TranslateYProperty)));

            sb.Children.Add(Create(OpDependobj, timespan, 0d, new PropertyPath(UIElement.OpacityProperty)));

            return sb;
        }

        /// <summary>
        /// This runs the same shrink and rotate as the save effect, but faster and upward by 400
        /// with no fade.
        /// </summary>
        public static Storyboard DeleteStoryboard(DependencyObject Dependobj)
        {
            double timespan = 0.35;
            Storyboard sb = new Storyboard();
            sb.Children.Add(Create(Dependobj, timespan, 0.5d, new PropertyPath(CompositeTransform.ScaleXProperty)));
            sb.Children.Add(Create(Dependobj, timespan, 0.5d, new PropertyPath(CompositeTransform.ScaleYProperty)));
            sb.Children.Add(Create(Dependobj, timespan, 45d, new PropertyPath(CompositeTransform.RotationProperty)));
            sb.Children.Add(Create(Dependobj, timespan, 100d, new PropertyPath(CompositeTransform.TranslateXProperty)));
            sb.Children.Add(Create(Dependobj, timespan, -400, new PropertyPath(CompositeTransform.TranslateYProperty)));
            return sb;
        }


        /// <summary>
        /// 页面标题滚动效果
        /// </summary>
        public static Storyboard PageTitleStoryboard(DependencyObject Dependobj, System.Windows.Controls.TextBlock textBlock)
        {
            double distance = 50;
            Storyboard sb = new Storyboard();
            DoubleAnimation da;

            // Duration keeps a speed near 50 pixels per second. For example, TranslateX 0 and
            // width 600 give 12 seconds to reach -650.
            double timespan = (Math.Abs((Dependobj as CompositeTransform).TranslateX) + textBlock.ActualWidth) / 50;
            da = Create(Dependobj, timespan, -textBlock.ActualWidth - distance, new PropertyPath(CompositeTransform.TranslateXProperty));
            // On a later run TranslateX is no longer 0, so the scroll restarts from 480. With
            // TranslateX -650 and width 600 that gives (650+600)/50 = 25 seconds.
            if ((Dependobj as CompositeTransform).TranslateX != 0)
            {
                da.From = 480;
            }
            sb.Children.Add(da);
            return sb;
        }


        /// <summary>
        /// 当Titleb宽度比屏幕宽度大，必须水平滚动
        /// </summary>
        public static bool PageTitleIsMove(double AWidth)
        {
            const double screenWidth = 430d;

            // A width of 431 needs scrolling, while exactly 430 does not.
            return AWidth > screenWidth;

        }
    }
}
