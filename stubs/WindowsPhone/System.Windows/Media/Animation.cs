// Stand-in of the Windows Phone platform: System.Windows.Media.Animation (Begin returns at once; on the UI thread each target takes its To value, then Completed).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace System.Windows.Media.Animation
{
    public enum ClockState { Active, Filling, Stopped }
    public enum EasingMode { EaseOut, EaseIn, EaseInOut }

    public interface IEasingFunction { double Ease(double normalizedTime); }

    public abstract class EasingFunctionBase : DependencyObject, IEasingFunction
    {
        public EasingMode EasingMode { get; set; }
        /// <summary>
        /// Returns the time it is given, so every easing function here is linear and EasingMode is
        /// ignored, unlike the platform, where CubicEase and the other easings bend the curve.
        /// </summary>
        public double Ease(double normalizedTime) => normalizedTime;
    }

    public sealed class CubicEase : EasingFunctionBase { }

    public abstract class Timeline : DependencyObject
    {
        public Duration Duration { get; set; }
        public TimeSpan? BeginTime { get; set; } = TimeSpan.Zero;
        public event EventHandler Completed;
        internal void RaiseCompleted() => Completed?.Invoke(this, EventArgs.Empty);
    }

    public sealed class TimelineCollection : PresentationFrameworkCollection<Timeline> { }

    public sealed class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
        public IEasingFunction EasingFunction { get; set; }
    }

    public sealed class Storyboard : Timeline
    {
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.RegisterAttached("TargetName", typeof(string), typeof(Storyboard), null);
        public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(PropertyPath), typeof(Storyboard), null);
        static readonly DependencyProperty TargetProperty = DependencyProperty.RegisterAttached("Target", typeof(DependencyObject), typeof(Storyboard), null);

        ClockState _state = ClockState.Stopped;
        int _run;

        public TimelineCollection Children { get; } = new TimelineCollection();

        public static void SetTarget(Timeline timeline, DependencyObject target) => timeline.SetValue(TargetProperty, target);
        public static void SetTargetName(Timeline element, string name) => element.SetValue(TargetNameProperty, name);
        public static string GetTargetName(Timeline element) => (string)element.GetValue(TargetNameProperty);
        public static void SetTargetProperty(Timeline element, PropertyPath path) => element.SetValue(TargetPropertyProperty, path);
        public static PropertyPath GetTargetProperty(Timeline element) => (PropertyPath)element.GetValue(TargetPropertyProperty);
        internal static DependencyObject GetTarget(Timeline t) => (DependencyObject)t.GetValue(TargetProperty);

        // Element whose names TargetName refers to (set by the XAML runtime for storyboards it loads).
        internal FrameworkElement NameScopeOwner;

        /// <summary>
        /// Nothing is interpolated: on the next dispatcher turn each target jumps straight to its
        /// To value, and Duration, BeginTime and From are ignored, whereas the platform animates
        /// from From, or the current value, over Duration after BeginTime. An animation whose To is
        /// null changes nothing here.
        /// </summary>
        public void Begin()
        {
            int run = ++_run;
            _state = ClockState.Active;
            Dispatcher.Post(() =>
            {
                if (run != _run || _state != ClockState.Active) return;
                Apply(this, null, NameScopeOwner);
                _state = ClockState.Filling;
                Finish(this);
            });
        }

        /// <summary>
        /// Leaves animated properties at the values Begin gave them, while the platform's Stop
        /// returns them to their values from before the animation.
        /// </summary>
        public void Stop() { _run++; _state = ClockState.Stopped; }
        public ClockState GetCurrentState() => _state;

        static void Finish(Storyboard sb)
        {
            foreach (var c in sb.Children.ToList()) if (c is Storyboard s) Finish(s); else c.RaiseCompleted();
            sb.RaiseCompleted();
        }

        static void Apply(Storyboard sb, DependencyObject inheritedTarget, FrameworkElement scope)
        {
            var sbTarget = GetTarget(sb) ?? inheritedTarget;
            foreach (var t in sb.Children.ToList())
            {
                var target = GetTarget(t) ?? Resolve(GetTargetName(t), scope, sbTarget) ?? (GetTargetName(t) == null ? sbTarget : null);
                if (t is Storyboard inner) { Apply(inner, target, inner.NameScopeOwner ?? scope); continue; }
                var path = GetTargetProperty(t) ?? GetTargetProperty(sb);
                // A child whose target name or property path cannot be resolved is skipped
                // silently here, whereas the platform throws when Begin cannot resolve TargetName
                // or TargetProperty.
                if (!(t is DoubleAnimation da) || target == null || path == null) continue;
                if (da.To != null) PropertyAccess.Set(target, path, da.To.Value);
            }
        }

        static DependencyObject Resolve(string name, FrameworkElement scope, DependencyObject sbTarget)
        {
            if (name == null) return null;
            return (scope?.FindName(name) ?? (sbTarget as FrameworkElement)?.FindName(name) ?? (Application.Current?.RootVisual as FrameworkElement)?.FindName(name)) as DependencyObject;
        }
    }

    // Property paths such as "Opacity", "(Canvas.Left)" or "(UIElement.RenderTransform).(CompositeTransform.TranslateX)".
    static class PropertyAccess
    {
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        internal static void Set(DependencyObject target, PropertyPath path, double value)
        {
            if (path.Property != null) { target.SetValue(path.Property, value); return; }
            var segs = Split(path.Path);
            object obj = target;
            for (int i = 0; i < segs.Count && obj != null; i++)
            {
                var s = segs[i].Trim().Trim('(', ')');
                int dot = s.LastIndexOf('.');
                var owner = dot > 0 ? FindType(s.Substring(0, dot)) : obj.GetType();
                var name = dot > 0 ? s.Substring(dot + 1) : s;
                var dp = owner == null ? null : DependencyProperty.Find(owner, name);
                var pi = dp == null ? obj.GetType().GetProperty(name) : null;
                bool last = i == segs.Count - 1;
                if (dp != null && obj is DependencyObject d)
                {
                    if (last) d.SetValue(dp, value); else obj = d.GetValue(dp);
                }
                else if (pi != null)
                {
                    if (last) pi.SetValue(obj, value); else obj = pi.GetValue(obj);
                }
                else return;
            }
        }

        static List<string> Split(string p)
        {
            var r = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < p.Length; i++)
            {
                if (p[i] == '(') depth++;
                else if (p[i] == ')') depth--;
                else if (p[i] == '.' && depth == 0) { r.Add(p.Substring(start, i - start)); start = i + 1; }
            }
            r.Add(p.Substring(start));
            return r;
        }

        static Type FindType(string name)
        {
            int colon = name.IndexOf(':');
            if (colon >= 0) name = name.Substring(colon + 1);
            lock (_types)
            {
                if (_types.TryGetValue(name, out var t)) return t;
                t = typeof(UIElement).Assembly.GetTypes().FirstOrDefault(x => x.Name == name && x.Namespace != null && x.Namespace.StartsWith("System.Windows"))
                    ?? AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                        .FirstOrDefault(x => x.Name == name && typeof(DependencyObject).IsAssignableFrom(x));
                return _types[name] = t;
            }
        }
    }
}
