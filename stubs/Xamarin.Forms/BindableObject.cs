// Stand-in for Xamarin.Forms: bindable properties, bindings and the binding context.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);

        public string PropertyName { get; private set; }
        public Type ReturnType { get; private set; }
        public Type DeclaringType { get; private set; }
        public object DefaultValue { get; private set; }
        public BindingMode DefaultBindingMode { get; private set; }
        internal BindingPropertyChangedDelegate PropertyChanged;

        /// <summary>
        /// validateValue is accepted but never called, unlike Xamarin.Forms, which rejects a value
        /// its validator refuses.
        /// </summary>
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null)
        {
            if (defaultValue == null && returnType.GetTypeInfo().IsValueType)
                defaultValue = Activator.CreateInstance(returnType);
            return new BindableProperty
            {
                PropertyName = propertyName, ReturnType = returnType, DeclaringType = declaringType,
                DefaultValue = defaultValue, DefaultBindingMode = defaultBindingMode, PropertyChanged = propertyChanged
            };
        }

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null)
            => Create(propertyName, returnType, declaringType, defaultValue);

        internal object Coerce(object value)
        {
            if (value == null || ReturnType.IsInstanceOfType(value)) return value;
            if (ReturnType == typeof(string)) return value.ToString();
            if (value is string s) return Xaml.XamlLoader.FromString(ReturnType, s);
            return System.Convert.ChangeType(value, ReturnType, CultureInfo.InvariantCulture);
        }
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
    }

    public sealed class Binding : BindingBase
    {
        public Binding() { }
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null)
        {
            Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter;
        }
        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
    }

    // One binding of one target property: follows INotifyPropertyChanged on every object along its path.
    sealed class BindingExpression
    {
        readonly BindableObject target;
        readonly BindableProperty property;
        readonly Binding binding;
        readonly List<Action> unsubscribe = new List<Action>();
        object context;

        public BindingExpression(BindableObject target, BindableProperty property, Binding binding)
        {
            this.target = target; this.property = property; this.binding = binding;
        }

        public BindingMode Mode => binding.Mode == BindingMode.Default ? property.DefaultBindingMode : binding.Mode;
        /// <summary>
        /// Paths are split on dots only, so indexer steps such as [0], which Xamarin.Forms
        /// supports, are read as property names.
        /// </summary>
        string[] Steps => string.IsNullOrEmpty(binding.Path) || binding.Path == "." ? new string[0] : binding.Path.Split('.');

        public void Apply(object newContext)
        {
            Detach();
            context = newContext;
            object value = context;
            var broken = context == null;
            foreach (var step in Steps)
            {
                if (value == null) { broken = true; break; }
                // Changes are followed in every mode, OneTime included, unlike Xamarin.Forms,
                // where a OneTime binding updates only when the binding context changes.
                Follow(value, step);
                value = Property(value, step)?.GetValue(value);
            }
            if (Mode == BindingMode.OneWayToSource) return;
            if (broken)
                value = property.DefaultValue;
            else if (binding.Converter != null)
                value = binding.Converter.Convert(value, property.ReturnType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
            target.SetValueCore(property, value, true);
        }

        void Follow(object source, string step)
        {
            if (!(source is INotifyPropertyChanged npc)) return;
            PropertyChangedEventHandler handler = (s, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == step) Apply(context);
            };
            npc.PropertyChanged += handler;
            unsubscribe.Add(() => npc.PropertyChanged -= handler);
        }

        public void WriteBack(object value)
        {
            if (Mode != BindingMode.TwoWay && Mode != BindingMode.OneWayToSource) return;
            var steps = Steps;
            if (steps.Length == 0) return;
            object source = context;
            for (var i = 0; i < steps.Length - 1 && source != null; i++)
                source = Property(source, steps[i])?.GetValue(source);
            var prop = source == null ? null : Property(source, steps[steps.Length - 1]);
            if (prop == null || !prop.CanWrite) return;
            if (binding.Converter != null)
                value = binding.Converter.ConvertBack(value, prop.PropertyType, binding.ConverterParameter, CultureInfo.CurrentUICulture);
            if (value != null && !prop.PropertyType.IsInstanceOfType(value))
                value = System.Convert.ChangeType(value, prop.PropertyType, CultureInfo.InvariantCulture);
            prop.SetValue(source, value);
        }

        public void Detach()
        {
            foreach (var u in unsubscribe) u();
            unsubscribe.Clear();
        }

        static PropertyInfo Property(object source, string name) => source.GetType().GetRuntimeProperty(name);
    }

    public class BindableObject : INotifyPropertyChanged
    {
        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create("BindingContext", typeof(object),
            typeof(BindableObject), null, propertyChanged: (b, o, n) => b.BindingContextChanged());

        readonly Dictionary<BindableProperty, object> values = new Dictionary<BindableProperty, object>();
        readonly Dictionary<BindableProperty, BindingExpression> bindings = new Dictionary<BindableProperty, BindingExpression>();
        bool contextSetHere;

        public event PropertyChangedEventHandler PropertyChanged;

        public object BindingContext
        {
            get { return GetValue(BindingContextProperty); }
            set { contextSetHere = true; SetValue(BindingContextProperty, value); }
        }

        internal void InheritBindingContext(object context)
        {
            if (!contextSetHere) SetValue(BindingContextProperty, context);
        }

        void BindingContextChanged()
        {
            BindingExpression[] all;
            lock (values) all = new List<BindingExpression>(bindings.Values).ToArray();
            foreach (var b in all) b.Apply(BindingContext);
            OnBindingContextChanged();
        }

        protected virtual void OnBindingContextChanged() { }

        public object GetValue(BindableProperty property)
        {
            lock (values) return values.TryGetValue(property, out var v) ? v : property.DefaultValue;
        }

        internal bool IsSet(BindableProperty property)
        {
            lock (values) return values.ContainsKey(property);
        }

        public void SetValue(BindableProperty property, object value) => SetValueCore(property, value, false);

        internal void SetValueCore(BindableProperty property, object value, bool fromBinding)
        {
            value = property.Coerce(value);
            object old;
            BindingExpression binding;
            lock (values)
            {
                old = values.TryGetValue(property, out var v) ? v : property.DefaultValue;
                values[property] = value;
                bindings.TryGetValue(property, out binding);
            }
            if (Equals(old, value)) return;
            OnPropertyChanged(property.PropertyName);
            property.PropertyChanged?.Invoke(this, old, value);
            // A direct SetValue keeps the binding here and writes back when it is TwoWay or
            // OneWayToSource, whereas Xamarin.Forms drops a OneWay or OneTime binding on a direct
            // SetValue.
            if (!fromBinding) binding?.WriteBack(value);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            // Only Binding is accepted; any other BindingBase fails this cast, where Xamarin.Forms
            // also takes other binding kinds.
            var expression = new BindingExpression(this, targetProperty, (Binding)binding);
            lock (values)
            {
                if (bindings.TryGetValue(targetProperty, out var old)) old.Detach();
                bindings[targetProperty] = expression;
            }
            expression.Apply(BindingContext);
        }

        public void SetBinding(BindableProperty targetProperty, string path) => SetBinding(targetProperty, new Binding(path));

        protected virtual void OnPropertyChanged(string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
