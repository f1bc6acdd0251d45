// Stand-in for Xamarin.Forms.Xaml: loads a XAML resource into its object at run time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public class XamlParseException : Exception
    {
        public XamlParseException(string message, Exception inner = null) : base(message, inner) { }
    }

    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            XamlLoader.Load(view, callingType);
            return view;
        }
    }

    static class XamlLoader
    {
        const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        static readonly Dictionary<Type, Tuple<string, string>> sources = new Dictionary<Type, Tuple<string, string>>();
        static readonly object Nothing = new object();

        // what one load works with: the file, the name scope and the resources that enclose the current element
        class Context
        {
            public string File;
            public Assembly Assembly;
            public Dictionary<string, object> Names;
            public List<ResourceDictionary> Resources = new List<ResourceDictionary>();
        }

        public static void Load(object root, Type callingType)
        {
            var source = Source(callingType);
            var element = XDocument.Parse(source.Item2, LoadOptions.SetLineInfo).Root;
            var context = new Context { File = source.Item1, Assembly = callingType.GetTypeInfo().Assembly, Names = new Dictionary<string, object>() };
            if (root is Element e) e.NameScope = context.Names;
            Fill(root, element, context);
        }

        static Tuple<string, string> Source(Type type)
        {
            lock (sources)
            {
                if (sources.TryGetValue(type, out var found)) return found;
                var assembly = type.GetTypeInfo().Assembly;
                foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml")))
                    using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
                    {
                        var text = reader.ReadToEnd();
                        var cls = (string)XDocument.Parse(text).Root.Attribute(X + "Class");
                        var t = cls == null ? null : assembly.GetType(cls);
                        if (t != null) sources[t] = Tuple.Create(name, text);
                    }
                if (sources.TryGetValue(type, out found)) return found;
                throw new XamlParseException("No XAML resource for " + type.FullName);
            }
        }

        static XamlParseException Error(Context context, XObject node, string message, Exception inner = null)
        {
            var line = (IXmlLineInfo)node;
            inner = (inner as TargetInvocationException)?.InnerException ?? inner;
            return inner as XamlParseException ?? new XamlParseException($"{context.File}({line.LineNumber},{line.LinePosition}): {inner?.Message ?? message}", inner);
        }

        static object Create(XElement element, Context context)
        {
            try
            {
                var name = element.Name.LocalName;
                if (element.Name.NamespaceName == FormsNs && name == "OnPlatform") return OnPlatform(element, context);
                if (element.Name.NamespaceName == FormsNs && name == "DataTemplate")
                {
                    var content = element.Elements().First();
                    var enclosing = new List<ResourceDictionary>(context.Resources);
                    return new DataTemplate(() => Create(content, new Context
                    {
                        File = context.File, Assembly = context.Assembly, Names = new Dictionary<string, object>(), Resources = enclosing
                    }));
                }
                var type = TypeOf(element.Name, context);
                var instance = Activator.CreateInstance(type, true);
                Fill(instance, element, context);
                return instance;
            }
            catch (Exception ex)
            {
                throw Error(context, element, ex.Message, ex);
            }
        }

        static void Fill(object instance, XElement element, Context context)
        {
            var resourcesBefore = context.Resources.Count;
            var name = (string)element.Attribute(X + "Name");
            if (name != null) context.Names[name] = instance;
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.Namespace != X))
            {
                try { Set(instance, attribute.Name.LocalName, Value(attribute.Value, context), context); }
                catch (Exception ex) { throw Error(context, attribute, $"{attribute.Name.LocalName}: {ex.Message}", ex); }
            }
            foreach (var child in element.Elements())
            {
                var local = child.Name.LocalName;
                if (local.Contains('.'))
                {
                    var property = local.Substring(local.IndexOf('.') + 1);
                    var values = child.Elements().Select(c => Create(c, context)).Where(v => v != Nothing).ToList();
                    if (values.Count == 1 && !(Get(instance, property) is IList && !(values[0] is IList))) Set(instance, property, values[0], context);
                    else foreach (var value in values) AddTo(Get(instance, property), child, value, context);
                    if (values.FirstOrDefault() is ResourceDictionary resources) context.Resources.Insert(0, resources);
                }
                else
                {
                    var value = Create(child, context);
                    if (value == Nothing) continue;
                    if (instance is ResourceDictionary dictionary) dictionary[(string)child.Attribute(X + "Key")] = value;
                    else
                    {
                        var content = instance.GetType().GetTypeInfo().GetCustomAttribute<ContentPropertyAttribute>(true)?.Name
                            ?? throw Error(context, child, instance.GetType().Name + " has no content property");
                        if (Get(instance, content) is IList) AddTo(Get(instance, content), child, value, context);
                        else Set(instance, content, value, context);
                    }
                }
            }
            context.Resources.RemoveRange(0, context.Resources.Count - resourcesBefore);
        }

        static void AddTo(object collection, XElement element, object value, Context context)
        {
            if (collection is IList list) list.Add(value);
            else throw Error(context, element, "not a collection");
        }

        static PropertyInfo Property(object instance, string name)
            => instance.GetType().GetRuntimeProperties().FirstOrDefault(p => p.Name == name && p.GetMethod?.IsStatic == false);

        static object Get(object instance, string name) => Property(instance, name)?.GetValue(instance);

        static void Set(object instance, string name, object value, Context context)
        {
            if (value == Nothing) return;
            if (name.Contains('.')) // attached property: Grid.Row, NavigationPage.BackButtonTitle
            {
                var owner = TypeOf(XName.Get(name.Substring(0, name.IndexOf('.')), FormsNs), context);
                var field = owner.GetRuntimeField(name.Substring(name.IndexOf('.') + 1) + "Property");
                ((BindableObject)instance).SetValue((BindableProperty)field.GetValue(null), value);
                return;
            }
            var property = Property(instance, name) ?? throw new XamlParseException($"{instance.GetType().Name} has no property {name}");
            if (value is Binding binding && !typeof(BindingBase).GetTypeInfo().IsAssignableFrom(property.PropertyType.GetTypeInfo()))
            {
                var bindable = property.DeclaringType.GetRuntimeFields().Concat(instance.GetType().GetRuntimeFields())
                    .FirstOrDefault(f => f.IsStatic && f.Name == name + "Property")?.GetValue(null) as BindableProperty
                    ?? throw new XamlParseException($"{name} is not a bindable property");
                ((BindableObject)instance).SetBinding(bindable, binding);
                return;
            }
            if (value is string text && property.PropertyType != typeof(string) && property.PropertyType != typeof(object))
                value = FromString(property.PropertyType, text);
            property.SetValue(instance, value);
        }

        // an attribute's value: text, or a markup extension
        static object Value(string text, Context context)
        {
            // Only StaticResource, DynamicResource and Binding are read here; any other extension,
            // such as x:Static or x:Reference, throws, though Xamarin.Forms handles them.
            if (!text.StartsWith("{")) return text;
            var body = text.Substring(1, text.Length - 2).Trim();
            var space = body.IndexOf(' ');
            var kind = space < 0 ? body : body.Substring(0, space);
            var argument = space < 0 ? "" : body.Substring(space + 1).Trim();
            switch (kind)
            {
                case "StaticResource":
                    return Resource(argument, context) ?? throw new XamlParseException($"StaticResource not found for key {argument}");
                case "DynamicResource":
                    // The resource is looked up once at load here, and a missing key leaves the
                    // property unset; in Xamarin.Forms the property follows the resource and takes
                    // its later changes.
                    return Resource(argument, context) ?? Nothing;
                case "Binding":
                    var binding = new Binding();
                    foreach (var part in Split(argument))
                    {
                        var eq = part.IndexOf('=');
                        var key = eq < 0 ? "Path" : part.Substring(0, eq).Trim();
                        var value = eq < 0 ? part : part.Substring(eq + 1).Trim();
                        switch (key)
                        {
                            case "Path": binding.Path = value; break;
                            case "Mode": binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), value); break;
                            case "Converter": binding.Converter = (IValueConverter)Value(value, context); break;
                            case "ConverterParameter": binding.ConverterParameter = Value(value, context); break;
                            // Only Path, Mode, Converter and ConverterParameter are read; other
                            // keys such as StringFormat or Source throw here, though Xamarin.Forms
                            // accepts them.
                            default: throw new XamlParseException("Binding has no " + key);
                        }
                    }
                    return binding;
                default:
                    throw new XamlParseException("Unknown markup extension " + kind);
            }
        }

        static IEnumerable<string> Split(string arguments)
        {
            int depth = 0, start = 0;
            for (var i = 0; i <= arguments.Length; i++)
            {
                if (i == arguments.Length || arguments[i] == ',' && depth == 0)
                {
                    if (i > start) yield return arguments.Substring(start, i - start).Trim();
                    start = i + 1;
                }
                else if (arguments[i] == '{') depth++;
                else if (arguments[i] == '}') depth--;
            }
        }

        static object Resource(string key, Context context)
        {
            foreach (var dictionary in context.Resources.Concat(new[] { Application.Current?.Resources }))
                if (dictionary != null && dictionary.TryGetValue(key, out var value)) return value;
            return null;
        }

        // <OnPlatform x:TypeArguments="T" iOS="…" Android="…"/>: the value for Device.RuntimePlatform, or nothing
        static object OnPlatform(XElement element, Context context)
        {
            var argument = ((string)element.Attribute(X + "TypeArguments")).Split(':');
            var type = TypeOf(argument.Length == 1 ? XName.Get(argument[0], FormsNs) : element.GetNamespaceOfPrefix(argument[0]) + argument[1], context);
            var attribute = element.Attribute(Device.RuntimePlatform);
            var child = element.Elements().FirstOrDefault(c => c.Name.LocalName == "OnPlatform." + Device.RuntimePlatform);
            var value = attribute != null ? Value(attribute.Value, context) : child != null ? Create(child.Elements().First(), context) : Nothing;
            return value is string text && type != typeof(string) ? FromString(type, text) : value;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        static Type TypeOf(XName name, Context context)
        {
            var local = name.LocalName;
            var ns = name.NamespaceName == "" ? FormsNs : name.NamespaceName;
            if (ns == X.NamespaceName)
                return new[] { typeof(double), typeof(bool), typeof(int), typeof(string) }.First(t => t.Name == local);
            string fullName;
            if (ns == FormsNs) fullName = "Xamarin.Forms." + local;
            else if (ns.StartsWith("clr-namespace:")) fullName = ns.Substring(14).Split(';')[0] + "." + local;
            else throw new XamlParseException("Unknown namespace " + ns);
            lock (types)
            {
                if (types.TryGetValue(fullName, out var known)) return known;
                var type = new[] { typeof(Element).GetTypeInfo().Assembly, context.Assembly }
                    .Concat(context.Assembly.GetReferencedAssemblies().Select(Assembly.Load))
                    .Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
                return types[fullName] = type ?? throw new XamlParseException("Type not found: " + fullName);
            }
        }

        // converts attribute text to the type of the property it sets
        public static object FromString(Type type, string text)
        {
            var info = type.GetTypeInfo();
            if (type == typeof(string) || type == typeof(object)) return text;
            if (info.IsEnum) return Enum.Parse(type, text, true);
            // Named sizes become fixed numbers here by enum order: Default 17, Micro 12, Small 14,
            // Medium 17 and Large 22. Xamarin.Forms asks the platform for them through
            // Device.GetNamedSize.
            if (type == typeof(double) && Enum.IsDefined(typeof(NamedSize), text))
                return new[] { 17d, 12d, 14d, 17d, 22d }[(int)Enum.Parse(typeof(NamedSize), text)];
            // Apart from #hex text, only the named fields of this Color struct (Default,
            // Transparent, White and Black) are found, by exact name; Xamarin.Forms also knows
            // many other named colours, such as Red.
            if (type == typeof(Color))
                return text.StartsWith("#") ? Color.FromHex(text) : typeof(Color).GetRuntimeField(text)?.GetValue(null) ?? throw new FormatException("Not a colour: " + text);
            if (type == typeof(LayoutOptions)) return typeof(LayoutOptions).GetRuntimeField(text).GetValue(null);
            if (typeof(ImageSource).GetTypeInfo().IsAssignableFrom(info))
                return Uri.TryCreate(text, UriKind.Absolute, out var uri) && uri.Scheme != "file" && type != typeof(FileImageSource) ? ImageSource.FromUri(uri) : ImageSource.FromFile(text);
            if (type == typeof(Thickness))
            {
                var n = text.Split(',').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(GridLength))
            {
                if (text == "Auto") return GridLength.Auto;
                if (text.EndsWith("*")) return new GridLength(text == "*" ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
                return new GridLength(double.Parse(text, CultureInfo.InvariantCulture));
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
