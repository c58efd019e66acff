// Stand-in of the Windows Phone platform: the Silverlight XAML parser behind Application.LoadComponent (reflection-based).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Xml;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    /// <summary>
    /// Carries the source and line number only inside the message. Silverlight's XamlParseException
    /// also exposes them as LineNumber and LinePosition properties.
    /// </summary>
    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }
        public XamlParseException(string message, Exception inner) : base(message, inner) { }
    }

    internal static class XamlLoaderCore
    {
        internal const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        const string X = "http://schemas.microsoft.com/winfx/2006/xaml";
        const string Mc = "http://schemas.openxmlformats.org/markup-compatibility/2006";
        const string Blend = "http://schemas.microsoft.com/expression/blend/2008";
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public;
        static readonly string[] PresentationClr = { "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives",
            "System.Windows.Shapes", "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging",
            "System.Windows.Documents", "System.Windows.Data" };
        /// <summary>
        /// Content properties come only from this fixed table of platform type names, so a class
        /// marked with ContentPropertyAttribute gets no content property here, unlike in
        /// Silverlight, which reads that attribute.
        /// </summary>
        static readonly Dictionary<string, string> ContentProps = new Dictionary<string, string>
        {
            ["System.Windows.Controls.Panel"] = "Children", ["System.Windows.Controls.ContentControl"] = "Content",
            ["System.Windows.Controls.UserControl"] = "Content", ["System.Windows.Controls.Border"] = "Child",
            ["System.Windows.Controls.Primitives.Popup"] = "Child", ["System.Windows.Controls.ItemsControl"] = "Items",
            ["System.Windows.Controls.TextBlock"] = "Inlines", ["System.Windows.Documents.Paragraph"] = "Inlines",
            ["System.Windows.Documents.Span"] = "Inlines", ["System.Windows.Documents.Run"] = "Text",
            ["System.Windows.Controls.RichTextBox"] = "Blocks", ["System.Windows.Controls.TextBox"] = "Text",
            ["System.Windows.Media.Animation.Storyboard"] = "Children", ["System.Windows.Media.TransformGroup"] = "Children",
            ["System.Windows.Style"] = "Setters", ["System.Windows.VisualStateGroup"] = "States",
            ["System.Windows.VisualState"] = "Storyboard", ["Microsoft.Phone.Shell.ApplicationBar"] = "Buttons",
        };
        static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>();

        internal sealed class Ctx
        {
            public object Component;
            public Dictionary<string, object> Names;
            public List<object> Stack = new List<object>();
            public string Source;
        }

        public static void LoadComponent(object component, Uri uri)
        {
            var s = Uri.UnescapeDataString(uri.OriginalString).TrimStart('/');
            int c = s.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            var asm = c < 0 ? component.GetType().Assembly : Application.FindAssembly(s.Substring(0, c));
            var path = c < 0 ? s : s.Substring(c + 11);
            using (var stream = asm == null ? null : Application.OpenEmbedded(asm, path))
            {
                if (stream == null) throw new XamlParseException("XAML resource not found: " + uri.OriginalString);
                Build(XDocument.Load(stream, LoadOptions.SetLineInfo).Root, component, false, null, uri.OriginalString);
            }
        }

        public static object Load(XElement root, object component) => Build(root, component, component == null, null, null);

        // create: a new root element is made (handlers still go to component); else the root's XAML applies to component.
        static object Build(XElement root, object component, bool create, List<object> stack, string source)
        {
            var ctx = new Ctx { Component = component, Names = new Dictionary<string, object>(), Source = source };
            if (stack != null) ctx.Stack.AddRange(stack);
            if (create) { var o = Create(root, ctx); if (o is FrameworkElement fe) fe.NameScope = ctx.Names; return o; }
            if (component is FrameworkElement cf) cf.NameScope = ctx.Names;
            Populate(component, root, ctx);
            return component;
        }

        static Exception Fail(XElement el, Ctx ctx, string msg, Exception inner = null)
        {
            var li = (IXmlLineInfo)el;
            return new XamlParseException($"{msg} [{ctx.Source ?? "xaml"}{(li.HasLineInfo() ? " line " + li.LineNumber : "")}]", inner);
        }

        static bool Ignored(XNamespace ns, XElement el)
        {
            if (ns == Blend || ns == Mc) return true;
            for (var e = el; e != null; e = e.Parent)
            {
                var ig = (string)e.Attribute(XName.Get("Ignorable", Mc));
                if (ig != null && ig.Split(' ').Any(p => p.Length > 0 && e.GetNamespaceOfPrefix(p) == ns)) return true;
            }
            return false;
        }

        // ---------- types ----------
        internal static Type ResolveType(XNamespace ns, string name)
        {
            var key = ns.NamespaceName + "|" + name;
            lock (TypeCache) if (TypeCache.TryGetValue(key, out var t)) return t;
            Type r = null;
            if (ns.NamespaceName == Presentation)
            {
                var asm = typeof(FrameworkElement).Assembly;
                foreach (var n in PresentationClr) if ((r = asm.GetType(n + "." + name)) != null) break;
            }
            else if (ns.NamespaceName.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                // The assembly= part of the namespace is dropped. The type is sought in the
                // platform assembly, then in every loaded assembly, then in their references,
                // whereas Silverlight loads it only from the named assembly.
                var n = ns.NamespaceName.Substring(14).Split(';')[0].Trim() + "." + name;
                r = typeof(FrameworkElement).Assembly.GetType(n)
                    ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(n)).FirstOrDefault(x => x != null);
                if (r == null)
                    foreach (var a in AppDomain.CurrentDomain.GetAssemblies().ToArray())
                        foreach (var an in a.GetReferencedAssemblies())
                        {
                            try { r = Assembly.Load(an).GetType(n); } catch (Exception) { }
                            if (r != null) goto done;
                        }
            }
        done:
            lock (TypeCache) TypeCache[key] = r;
            return r;
        }

        static Type TypeOf(XElement el, Ctx ctx) => ResolveType(el.Name.Namespace, el.Name.LocalName) ?? throw Fail(el, ctx, "Unknown element: " + el.Name);

        static Type ResolveTypeName(string qname, XElement scope, Ctx ctx)
        {
            int c = qname.IndexOf(':');
            var ns = c < 0 ? scope.GetDefaultNamespace() : scope.GetNamespaceOfPrefix(qname.Substring(0, c));
            return (ns == null ? null : ResolveType(ns, qname.Substring(c + 1))) ?? throw Fail(scope, ctx, "Unknown type: " + qname);
        }

        static PropertyInfo ContentProperty(Type t)
        {
            for (var b = t; b != null; b = b.BaseType)
                if (ContentProps.TryGetValue(b.FullName ?? "", out var name))
                {
                    var p = Prop(t, name);
                    if (p != null) return p;
                    if (name == "Inlines") return Prop(t, "Text");
                }
            return null;
        }

        // ---------- elements ----------
        static object Create(XElement el, Ctx ctx)
        {
            var t = TypeOf(el, ctx);
            if (typeof(FrameworkTemplate).IsAssignableFrom(t))
            {
                var tpl = (FrameworkTemplate)Activator.CreateInstance(t);
                tpl.Xml = el.Elements().FirstOrDefault(e => !e.Name.LocalName.Contains('.'));
                tpl.Component = ctx.Component;
                tpl.Scope = ctx.Stack.ToList();
                tpl.Source = ctx.Source;
                return tpl;
            }
            if (!el.HasElements && !string.IsNullOrWhiteSpace(el.Value) && (t.IsValueType || t == typeof(string) || ContentProperty(t) == null))
                return ConvertFromString(t, el.Value.Trim(), el, ctx);
            object o;
            try { o = Activator.CreateInstance(t); }
            catch (Exception e) { throw Fail(el, ctx, "Cannot create " + t.FullName, e is TargetInvocationException ti ? ti.InnerException : e); }
            Populate(o, el, ctx);
            return o;
        }

        static void Populate(object obj, XElement el, Ctx ctx)
        {
            ctx.Stack.Add(obj);
            try
            {
                if (obj is Setter setter) { PopulateSetter(setter, el, ctx); return; }
                foreach (var a in el.Attributes()) Attribute(obj, a, el, ctx);
                var content = new List<object>();
                foreach (var n in el.Nodes())
                {
                    if (n is XText tx) { if (!string.IsNullOrWhiteSpace(tx.Value)) content.Add(tx.Value.Trim()); continue; }
                    if (!(n is XElement ce) || Ignored(ce.Name.Namespace, ce)) continue;
                    if (ce.Name.LocalName.Contains('.')) PropertyElement(obj, ce, ctx);
                    else content.Add(ce);
                }
                if (content.Count > 0) Content(obj, content, el, ctx);
            }
            finally { ctx.Stack.RemoveAt(ctx.Stack.Count - 1); }
        }

        static void Content(object obj, List<object> items, XElement el, Ctx ctx)
        {
            if (obj is ResourceDictionary rd) { foreach (var i in items) AddResource(rd, i as XElement ?? throw Fail(el, ctx, "Text in a ResourceDictionary"), ctx); return; }
            var t = obj.GetType();
            if (items.All(i => i is string) && ContentProperty(t)?.PropertyType != typeof(string) && Prop(t, "Text")?.PropertyType == typeof(string))
            {
                Prop(t, "Text").SetValue(obj, string.Join(" ", items));
                return;
            }
            var p = ContentProperty(t) ?? throw Fail(el, ctx, t.Name + " has no content property");
            SetOrAdd(obj, p, items, el, ctx);
        }

        // A property element or the content: a collection gets the items added; otherwise the one item is set.
        static void SetOrAdd(object obj, PropertyInfo p, List<object> items, XElement el, Ctx ctx)
        {
            var cur = p.CanRead ? p.GetValue(obj) : null;
            bool single = items.Count == 1 && items[0] is XElement one && p.CanWrite && p.PropertyType.IsAssignableFrom(TypeOf(one, ctx));
            bool coll = !single && p.PropertyType != typeof(string) && p.PropertyType != typeof(object)
                && (typeof(IList).IsAssignableFrom(p.PropertyType) || typeof(ResourceDictionary).IsAssignableFrom(p.PropertyType) || typeof(IDictionary).IsAssignableFrom(p.PropertyType) || AddMethod(p.PropertyType) != null);
            if (coll)
            {
                if (cur == null && p.CanWrite) p.SetValue(obj, cur = Activator.CreateInstance(p.PropertyType));
                foreach (var i in items)
                {
                    if (cur is ResourceDictionary rd) { AddResource(rd, (XElement)i, ctx); continue; }
                    var v = i is XElement ie ? Create(ie, ctx) : i;
                    if (v is string s && ContentProperty(cur.GetType()) == null && p.Name == "Inlines") v = MakeRun(s);
                    if (cur is IList l) l.Add(v);
                    else AddMethod(cur.GetType()).Invoke(cur, new[] { v });
                }
                return;
            }
            if (items.Count != 1) throw Fail(el, ctx, $"{p.Name} takes one value");
            if (!p.CanWrite && cur != null && items[0] is XElement ro && TypeOf(ro, ctx).IsInstanceOfType(cur)) { Populate(cur, ro, ctx); return; }
            Assign(obj, p, items[0] is XElement xe ? Create(xe, ctx) : items[0], el, ctx);
        }

        static object MakeRun(string text)
        {
            var run = Activator.CreateInstance(ResolveType(Presentation, "Run"));
            run.GetType().GetProperty("Text").SetValue(run, text);
            return run;
        }

        // The most derived public instance property of that name (a property hidden with 'new' is not ambiguous).
        internal static PropertyInfo Prop(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, Inst | BindingFlags.DeclaredOnly);
                if (p != null) return p;
            }
            return null;
        }

        static MethodInfo AddMethod(Type t) => t.GetMethods(Inst).FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1);

        static void AddResource(ResourceDictionary rd, XElement ie, Ctx ctx)
        {
            var key = (string)ie.Attribute(XName.Get("Key", X)) ?? (string)ie.Attribute(XName.Get("Name", X));
            var v = Create(ie, ctx);
            if (key == null && v is Style st && st.TargetType != null) rd[st.TargetType] = v;
            else if (key == null) throw Fail(ie, ctx, "Resource without x:Key");
            else rd[key] = v;
        }

        static void PropertyElement(object obj, XElement pe, Ctx ctx)
        {
            var name = pe.Name.LocalName;
            int dot = name.IndexOf('.');
            var owner = ResolveType(pe.Name.Namespace, name.Substring(0, dot)) ?? throw Fail(pe, ctx, "Unknown type: " + pe.Name);
            var pname = name.Substring(dot + 1);
            var items = pe.Elements().Where(e => !Ignored(e.Name.Namespace, e)).Cast<object>().ToList();
            if (!pe.HasElements && !string.IsNullOrWhiteSpace(pe.Value)) items.Add(pe.Value.Trim());
            var p = owner.IsInstanceOfType(obj) ? Prop(obj.GetType(), pname) : null;
            if (p != null) { SetOrAdd(obj, p, items, pe, ctx); return; }
            // attached property element: Owner.SetX(obj, value), or fill what Owner.GetX(obj) returns
            var set = owner.GetMethod("Set" + pname, BindingFlags.Public | BindingFlags.Static);
            var get = owner.GetMethod("Get" + pname, BindingFlags.Public | BindingFlags.Static);
            if (set == null && get == null) throw Fail(pe, ctx, "Unknown property: " + pe.Name);
            var cur = get?.Invoke(null, new[] { obj });
            if (cur is IList l && !(items.Count == 1 && items[0] is XElement x1 && TypeOf(x1, ctx).IsInstanceOfType(cur)))
            {
                foreach (var i in items) l.Add(i is XElement e ? Create(e, ctx) : i);
                return;
            }
            if (items.Count != 1) throw Fail(pe, ctx, pe.Name + " takes one value");
            if (set == null && cur != null && items[0] is XElement ce) { Populate(cur, ce, ctx); return; }
            if (set == null) throw Fail(pe, ctx, "Read-only property: " + pe.Name);
            var v = items[0] is XElement xe ? Create(xe, ctx) : items[0];
            set.Invoke(null, new[] { obj, Coerce(v, set.GetParameters()[1].ParameterType, pe, ctx) });
        }

        static void PopulateSetter(Setter s, XElement el, Ctx ctx)
        {
            var style = ctx.Stack.OfType<Style>().LastOrDefault();
            var prop = (string)el.Attribute("Property") ?? throw Fail(el, ctx, "Setter without Property");
            var target = style?.TargetType ?? typeof(FrameworkElement);
            int dot = prop.IndexOf('.');
            if (dot > 0) { target = ResolveTypeName(prop.Substring(0, dot), el, ctx); prop = prop.Substring(dot + 1); }
            s.Property = DependencyProperty.Find(target, prop) ?? throw Fail(el, ctx, $"Unknown property {target.Name}.{prop}");
            var type = Prop(target, prop)?.PropertyType ?? s.Property.PropertyType;
            var va = el.Attribute("Value");
            var ve = el.Element(el.Name + ".Value") ?? el.Elements().FirstOrDefault(e => e.Name.LocalName == "Setter.Value");
            object v = va != null ? Value(va.Value, type, el, ctx) : ve?.Elements().Select(e => Create(e, ctx)).FirstOrDefault();
            s.Value = v is string str ? ConvertFromString(type, str, el, ctx) : v;
        }

        // ---------- attributes ----------
        static void Attribute(object obj, XAttribute a, XElement el, Ctx ctx)
        {
            if (a.IsNamespaceDeclaration) return;
            var ns = a.Name.Namespace;
            var name = a.Name.LocalName;
            if (ns == X)
            {
                if (name == "Name") SetName(obj, a.Value, el, ctx);
                return; // x:Class, x:Key, x:Uid
            }
            if (ns == XNamespace.Xml || Ignored(ns, el)) return;
            var t = obj.GetType();
            int dot = name.IndexOf('.');
            if (dot > 0)
            {
                var owner = ResolveType(ns == XNamespace.None ? el.GetDefaultNamespace() : ns, name.Substring(0, dot)) ?? throw Fail(el, ctx, "Unknown type in " + a.Name);
                name = name.Substring(dot + 1);
                if (!owner.IsInstanceOfType(obj) || Prop(t, name) == null)
                {
                    var set = owner.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static) ?? throw Fail(el, ctx, "Unknown attached property: " + a.Name);
                    var pt = set.GetParameters()[1].ParameterType;
                    set.Invoke(null, new[] { obj, Coerce(Value(a.Value, pt, el, ctx), pt, el, ctx) });
                    return;
                }
            }
            if (name == "Name" && ns == XNamespace.None) { SetName(obj, a.Value, el, ctx); return; }
            var ev = t.GetEvent(name, Inst);
            if (ev != null) { WireEvent(obj, ev, a.Value, el, ctx); return; }
            var p = Prop(t, name) ?? throw Fail(el, ctx, $"Unknown attribute {a.Name} on {t.Name}");
            Assign(obj, p, Value(a.Value, p.PropertyType, el, ctx), el, ctx);
        }

        static void SetName(object obj, string name, XElement el, Ctx ctx)
        {
            ctx.Names[name] = obj;
            var p = Prop(obj.GetType(), "Name");
            if (p != null && p.CanWrite && p.PropertyType == typeof(string)) p.SetValue(obj, name);
        }

        static void WireEvent(object obj, EventInfo ev, string handler, XElement el, Ctx ctx)
        {
            var target = ctx.Component ?? throw Fail(el, ctx, "No component for handler " + handler);
            MethodInfo m = null;
            for (var t = target.GetType(); t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == handler && x.GetParameters().Length == 2);
            var d = m == null ? null : Delegate.CreateDelegate(ev.EventHandlerType, target, m, false);
            if (d == null) throw Fail(el, ctx, $"Handler {handler} for {ev.Name} not found on {target.GetType().Name}");
            ev.AddEventHandler(obj, d);
        }

        static void Assign(object obj, PropertyInfo p, object v, XElement el, Ctx ctx)
        {
            if (v is Binding b) { BindingExpression.Attach(obj, p, null, b, ContextElement(obj, ctx)); return; }
            if (!p.CanWrite) throw Fail(el, ctx, $"{obj.GetType().Name}.{p.Name} is read-only");
            try { p.SetValue(obj, Coerce(v, p.PropertyType, el, ctx)); }
            catch (TargetInvocationException e) { throw Fail(el, ctx, $"Setting {p.Name} failed", e.InnerException); }
        }

        static FrameworkElement ContextElement(object obj, Ctx ctx) =>
            obj as FrameworkElement ?? ctx.Stack.OfType<FrameworkElement>().LastOrDefault() ?? ctx.Component as FrameworkElement;

        // An attribute's text: a markup extension, or a string left for conversion to the target type.
        static object Value(string s, Type type, XElement el, Ctx ctx)
        {
            if (s.StartsWith("{}")) return s.Substring(2);
            if (!s.StartsWith("{")) return type == typeof(string) || type == typeof(object) ? s : ConvertFromString(type, s, el, ctx);
            var parts = SplitExtension(s.Substring(1, s.Length - 2).Trim());
            var kind = parts[0];
            switch (kind.Contains(':') ? kind.Substring(kind.IndexOf(':') + 1) : kind)
            {
                case "StaticResource": return FindResource(parts.Count > 1 ? parts[1] : "", el, ctx);
                case "Null": return null;
                // TemplateBinding yields null in this stub, where Silverlight binds the property
                // to the matching property of the templated parent.
                case "TemplateBinding": return null;
                case "Binding":
                    var b = new Binding();
                    foreach (var arg in parts.Skip(1))
                    {
                        int eq = arg.IndexOf('=');
                        var k = eq < 0 ? "Path" : arg.Substring(0, eq).Trim();
                        var v = eq < 0 ? arg : arg.Substring(eq + 1).Trim();
                        // Only properties of this stub's Binding are accepted, so parts such as
                        // ElementName, RelativeSource or StringFormat fail with "Unknown Binding
                        // part", though Silverlight accepts them.
                        var bp = Prop(typeof(Binding), k) ?? throw Fail(el, ctx, "Unknown Binding part " + k);
                        bp.SetValue(b, Coerce(Value(v, bp.PropertyType, el, ctx), bp.PropertyType, el, ctx));
                    }
                    return b;
                default: throw Fail(el, ctx, "Unknown markup extension " + kind);
            }
        }

        static List<string> SplitExtension(string s)
        {
            var r = new List<string>();
            int sp = s.IndexOfAny(new[] { ' ', ',' });
            r.Add(sp < 0 ? s : s.Substring(0, sp));
            if (sp < 0) return r;
            int depth = 0, start = sp + 1;
            for (int i = start; i <= s.Length; i++)
            {
                if (i < s.Length && s[i] == '{') depth++;
                else if (i < s.Length && s[i] == '}') depth--;
                else if (i == s.Length || (s[i] == ',' && depth == 0))
                {
                    var part = s.Substring(start, i - start).Trim();
                    if (part.Length > 0) r.Add(part);
                    start = i + 1;
                }
            }
            return r;
        }

        static object FindResource(string key, XElement el, Ctx ctx)
        {
            for (int i = ctx.Stack.Count - 1; i >= 0; i--)
            {
                var rd = ctx.Stack[i] is ResourceDictionary d ? d : ctx.Stack[i] is FrameworkElement fe ? fe.Resources : (ctx.Stack[i] as Application)?.Resources;
                if (rd != null && rd.TryGet(key, out var v)) return v;
            }
            if (ctx.Component is FrameworkElement c)
                for (var p = c.Parent as FrameworkElement; p != null; p = p.Parent as FrameworkElement)
                    if (p.Resources.TryGet(key, out var v)) return v;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGet(key, out var av)) return av;
            if (ThemeResources.Get(key, out var tv)) return tv;
            throw Fail(el, ctx, "Cannot find a Resource with the Name/Key " + key);
        }

        // ---------- conversion ----------
        internal static object Coerce(object v, Type t, XElement el = null, Ctx ctx = null)
        {
            if (v == null || t.IsInstanceOfType(v)) return v;
            var u = Nullable.GetUnderlyingType(t) ?? t;
            if (u.IsInstanceOfType(v)) return v;
            if (v is string s) return ConvertFromString(u, s, el, ctx);
            if (u == typeof(string)) return Convert.ToString(v, CultureInfo.InvariantCulture);
            if (v is Uri uri && u.IsAssignableFrom(ResolveType(Presentation, "BitmapImage"))) return ConvertFromString(u, uri.OriginalString, el, ctx);
            if (u.IsEnum) return Enum.ToObject(u, v);
            if (v is IConvertible && typeof(IConvertible).IsAssignableFrom(u)) return Convert.ChangeType(v, u, CultureInfo.InvariantCulture);
            var colorType = ResolveType(Presentation, "Color");
            // A Color value given for a brush-typed property is wrapped in a new SolidColorBrush
            // here. Silverlight does not turn a Color object into a Brush.
            if (v.GetType() == colorType && u.IsAssignableFrom(ResolveType(Presentation, "SolidColorBrush")))
                return Activator.CreateInstance(ResolveType(Presentation, "SolidColorBrush"), v);
            if (el != null) throw Fail(el, ctx, $"Cannot convert {v.GetType().Name} to {t.Name}");
            throw new InvalidCastException($"Cannot convert {v.GetType().Name} to {t.Name}");
        }

        /// <summary>
        /// Only these names parse as colours in this stub, while Silverlight's XAML parser also
        /// accepts the longer list of named colours, such as AliceBlue.
        /// </summary>
        static readonly Dictionary<string, uint> NamedColors = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase)
        {
            ["Transparent"] = 0x00FFFFFF, ["Black"] = 0xFF000000, ["White"] = 0xFFFFFFFF, ["Red"] = 0xFFFF0000, ["Green"] = 0xFF008000,
            ["Blue"] = 0xFF0000FF, ["Yellow"] = 0xFFFFFF00, ["Gray"] = 0xFF808080, ["DarkGray"] = 0xFFA9A9A9, ["LightGray"] = 0xFFD3D3D3,
            ["Orange"] = 0xFFFFA500, ["Purple"] = 0xFF800080, ["Brown"] = 0xFFA52A2A, ["Cyan"] = 0xFF00FFFF, ["Magenta"] = 0xFFFF00FF,
        };

        static double[] Numbers(string s) => s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();

        internal static object ConvertFromString(Type t, string s, XElement el = null, Ctx ctx = null)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            try
            {
                if (t == typeof(string) || t == typeof(object)) return s;
                if (t.IsEnum) return Enum.Parse(t, s, true);
                if (t == typeof(double) && s.Equals("Auto", StringComparison.OrdinalIgnoreCase)) return double.NaN;
                if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
                if (t == typeof(Type)) return ResolveTypeName(s, el, ctx);
                if (t == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
                if (t == typeof(TimeSpan)) return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
                switch (t.FullName)
                {
                    case "System.Windows.Thickness":
                    case "System.Windows.CornerRadius":
                        var n = Numbers(s);
                        if (n.Length == 2) n = new[] { n[0], n[1], n[0], n[1] };
                        return n.Length == 1 ? Activator.CreateInstance(t, n[0]) : Make4(t, n);
                    case "System.Windows.Point":
                    case "System.Windows.Size":
                        var p = Numbers(s);
                        return Activator.CreateInstance(t, p[0], p[1]);
                    case "System.Windows.GridLength":
                        if (s.Equals("Auto", StringComparison.OrdinalIgnoreCase)) return new GridLength(1, GridUnitType.Auto);
                        if (s.EndsWith("*")) return new GridLength(s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
                        return new GridLength(double.Parse(s, CultureInfo.InvariantCulture));
                    case "System.Windows.Duration":
                        return s == "Automatic" ? default(Duration) : new Duration(TimeSpan.Parse(s, CultureInfo.InvariantCulture));
                    case "System.Windows.Media.Color":
                        uint argb;
                        if (s.StartsWith("#"))
                        {
                            var h = s.Substring(1);
                            if (h.Length == 3 || h.Length == 4) h = string.Concat(h.Select(ch => new string(ch, 2)));
                            argb = uint.Parse(h.Length == 6 ? "FF" + h : h, NumberStyles.HexNumber);
                        }
                        else if (!NamedColors.TryGetValue(s, out argb)) throw new FormatException("Unknown colour " + s);
                        return t.GetMethod("FromArgb").Invoke(null, new object[] { (byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb });
                    case "System.Windows.Media.Brush":
                    case "System.Windows.Media.SolidColorBrush":
                        var brush = ResolveType(Presentation, "SolidColorBrush");
                        return Activator.CreateInstance(brush, ConvertFromString(ResolveType(Presentation, "Color"), s, el, ctx));
                    case "System.Windows.Media.ImageSource":
                    case "System.Windows.Media.Imaging.BitmapSource":
                    case "System.Windows.Media.Imaging.BitmapImage":
                        return Activator.CreateInstance(ResolveType(Presentation, "BitmapImage"), new Uri(s, UriKind.RelativeOrAbsolute));
                }
                // FontWeights.Bold-style holders, ctor(string), Parse(string)
                var holder = t.Assembly.GetType(t.FullName + "s");
                var sp = holder?.GetProperty(s, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                if (sp != null && t.IsAssignableFrom(sp.PropertyType)) return sp.GetValue(null);
                var ctor = t.GetConstructor(new[] { typeof(string) });
                if (ctor != null) return ctor.Invoke(new object[] { s });
                ctor = t.GetConstructor(new[] { typeof(string), typeof(object[]) });
                if (ctor != null) return ctor.Invoke(new object[] { s, new object[0] });
                var parse = t.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
                if (parse != null) return parse.Invoke(null, new object[] { s });
            }
            catch (XamlParseException) { throw; }
            catch (Exception e) when (el != null) { throw Fail(el, ctx, $"Cannot convert '{s}' to {t.Name}", e is TargetInvocationException ti ? ti.InnerException : e); }
            if (el != null) throw Fail(el, ctx, $"Cannot convert '{s}' to {t.Name}");
            throw new FormatException($"Cannot convert '{s}' to {t.Name}");
        }

        static object Make4(Type t, double[] n)
        {
            var c = t.GetConstructor(new[] { typeof(double), typeof(double), typeof(double), typeof(double) });
            if (c != null) return c.Invoke(new object[] { n[0], n[1], n[2], n[3] });
            object o = Activator.CreateInstance(t);
            var names = new[] { "TopLeft", "TopRight", "BottomRight", "BottomLeft" };
            for (int i = 0; i < 4; i++) t.GetProperty(names[i]).SetValue(o, n[i]);
            return o;
        }

        // ---------- templates ----------
        internal static DependencyObject LoadTemplate(FrameworkTemplate t) =>
            t.Xml == null ? null : (DependencyObject)Build(t.Xml, t.Component, true, t.Scope, t.Source);

        internal static ResourceDictionary LoadDictionary(string xaml) => (ResourceDictionary)Build(XElement.Parse(xaml, LoadOptions.SetLineInfo), null, true, null, "theme");
    }
}
