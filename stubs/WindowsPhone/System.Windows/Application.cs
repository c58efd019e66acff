// Stand-in of the Windows Phone platform: System.Windows.Application, Deployment, packaged resources and the host settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Interop;
using System.Windows.Resources;

namespace System.Windows
{
    public class Application
    {
        UIElement _rootVisual;

        public Application() { Current = this; }

        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public SilverlightHost Host { get; } = new SilverlightHost();
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public UIElement RootVisual
        {
            get => _rootVisual;
            set
            {
                if (_rootVisual == value) return;
                (_rootVisual as FrameworkElement)?.RaiseUnloaded();
                _rootVisual = value;
                (value as FrameworkElement)?.RaiseLoaded();
            }
        }

        // True when a handler set Handled.
        internal bool RaiseUnhandledException(Exception ex)
        {
            var e = new ApplicationUnhandledExceptionEventArgs(ex, false);
            UnhandledException?.Invoke(this, e);
            return e.Handled;
        }

        public static void LoadComponent(object component, Uri resourceLocator) => System.Windows.Markup.XamlLoaderCore.LoadComponent(component, resourceLocator);

        // "Resources/x" is a file of the package (current directory); "[/]Assembly;component/path" an embedded resource of that assembly.
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            if (uriResource == null) throw new ArgumentNullException(nameof(uriResource));
            var s = uriResource.IsAbsoluteUri ? uriResource.AbsolutePath : uriResource.OriginalString;
            int q = s.IndexOfAny(new[] { '?', '#' });
            if (q >= 0) s = s.Substring(0, q);
            s = Uri.UnescapeDataString(s).TrimStart('/');
            int c = s.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            string path = c >= 0 ? s.Substring(c + 11) : s;
            if (c >= 0)
            {
                var asm = FindAssembly(s.Substring(0, c));
                var stream = asm == null ? null : OpenEmbedded(asm, path);
                if (stream != null) return new StreamResourceInfo(stream, null);
            }
            // A package file is read from the process's current directory rather than from the
            // app's install folder as on the phone; a path found nowhere gives null, as on the
            // phone.
            var file = Path.Combine(Directory.GetCurrentDirectory(), path.Replace('\\', '/'));
            return File.Exists(file) ? new StreamResourceInfo(File.OpenRead(file), null) : null;
        }

        internal static Assembly FindAssembly(string name)
        {
            var a = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => string.Equals(x.GetName().Name, name, StringComparison.OrdinalIgnoreCase));
            if (a != null) return a;
            try { return Assembly.Load(new AssemblyName(name)); } catch (Exception) { return null; }
        }

        internal static Stream OpenEmbedded(Assembly asm, string path)
        {
            string Norm(string n) => n.Replace('\\', '/').TrimStart('/');
            var p = Norm(path);
            var names = asm.GetManifestResourceNames();
            var hit = names.FirstOrDefault(n => string.Equals(Norm(n), p, StringComparison.OrdinalIgnoreCase))
                ?? names.FirstOrDefault(n => string.Equals(Norm(n), asm.GetName().Name + "." + p.Replace('/', '.'), StringComparison.OrdinalIgnoreCase));
            return hit == null ? null : asm.GetManifestResourceStream(hit);
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled) { ExceptionObject = ex; Handled = handled; }
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public sealed class Deployment : DependencyObject
    {
        public static Deployment Current { get; } = new Deployment();
    }
}

namespace System.Windows.Interop
{
    public sealed class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public sealed class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType) { Stream = stream; ContentType = contentType; }
        public Stream Stream { get; }
        public string ContentType { get; }
    }
}
