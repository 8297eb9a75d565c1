// Stand-in for .NET MAUI Controls: bindable properties, their value store and the binding context.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Microsoft.Maui.Controls;

public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

public sealed class BindableProperty
{
    public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
    public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
    public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
    public delegate object CoerceValueDelegate(BindableObject bindable, object value);
    public delegate object CreateDefaultValueDelegate(BindableObject bindable);

    BindableProperty() { }

    public string PropertyName { get; private init; }
    public Type ReturnType { get; private init; }
    public Type DeclaringType { get; private init; }
    public object DefaultValue { get; private init; }
    public BindingMode DefaultBindingMode { get; private init; }
    internal ValidateValueDelegate ValidateValue { get; private init; }
    internal BindingPropertyChangedDelegate PropertyChanged { get; private init; }
    internal BindingPropertyChangingDelegate PropertyChanging { get; private init; }
    internal CoerceValueDelegate CoerceValue { get; private init; }
    internal CreateDefaultValueDelegate DefaultValueCreator { get; private init; }

    public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
        BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
        BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
        CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        => CreateAttached(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
            propertyChanged, propertyChanging, coerceValue, defaultValueCreator);

    public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
        BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
        BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
        CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
    {
        ArgumentNullException.ThrowIfNull(propertyName);
        ArgumentNullException.ThrowIfNull(returnType);
        ArgumentNullException.ThrowIfNull(declaringType);
        if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
            defaultValue = Activator.CreateInstance(returnType);
        if (!TryConvert(ref defaultValue, returnType))
            throw new ArgumentException($"Default value does not match the type of {propertyName}", nameof(defaultValue));
        return new BindableProperty
        {
            PropertyName = propertyName, ReturnType = returnType, DeclaringType = declaringType, DefaultValue = defaultValue,
            DefaultBindingMode = defaultBindingMode == BindingMode.Default ? BindingMode.OneWay : defaultBindingMode,
            ValidateValue = validateValue, PropertyChanged = propertyChanged, PropertyChanging = propertyChanging,
            CoerceValue = coerceValue, DefaultValueCreator = defaultValueCreator,
        };
    }

    internal object GetDefault(BindableObject bindable) => DefaultValueCreator != null ? DefaultValueCreator(bindable) : DefaultValue;

    internal static bool TryConvert(ref object value, Type type)
    {
        if (value == null)
            return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
        if (type.IsInstanceOfType(value))
            return true;
        if (type == typeof(string))
        {
            value = value.ToString();
            return true;
        }
        if (type.GetMethod("op_Implicit", BindingFlags.Public | BindingFlags.Static, new[] { value.GetType() }) is { } cast && cast.ReturnType == type)
        {
            value = cast.Invoke(null, new[] { value });
            return true;
        }
        var target = Nullable.GetUnderlyingType(type) ?? type;
        if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target) && !target.IsEnum)
        {
            try
            {
                value = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException) { }
        }
        return false;
    }
}

public abstract class BindableObject : INotifyPropertyChanged
{
    public static readonly BindableProperty BindingContextProperty =
        BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject));

    internal enum Origin { Local, Binding, Style }

    sealed class Slot
    {
        public object Value;
        public bool IsSet, FromStyle;
        public BindingExpression Binding;
    }

    readonly Dictionary<BindableProperty, Slot> _slots = new Dictionary<BindableProperty, Slot>();
    object _inheritedContext, _localContext;
    bool _hasLocalContext;

    public event PropertyChangedEventHandler PropertyChanged;
    public event EventHandler BindingContextChanged;

    public object BindingContext
    {
        get => _hasLocalContext ? _localContext : _inheritedContext;
        set => SetValue(BindingContextProperty, value);
    }

    internal object InheritedContext => _inheritedContext;

    public object GetValue(BindableProperty property)
    {
        if (property == null)
            throw new ArgumentNullException(nameof(property));
        return property == BindingContextProperty ? BindingContext : GetSlot(property).Value;
    }

    public void SetValue(BindableProperty property, object value) => SetValueCore(property, value, Origin.Local);

    public void SetBinding(BindableProperty targetProperty, BindingBase binding)
    {
        if (targetProperty == null)
            throw new ArgumentNullException(nameof(targetProperty));
        // Any BindingBase that is not a Binding is rejected with ArgumentNullException, unlike
        // MAUI, which accepts other BindingBase kinds such as MultiBinding.
        if (binding is not Binding b)
            throw new ArgumentNullException(nameof(binding));
        var slot = GetSlot(targetProperty);
        slot.Binding?.Detach();
        slot.Binding = new BindingExpression(this, targetProperty, b);
        slot.Binding.Resolve();
    }

    internal void SetValueCore(BindableProperty property, object value, Origin origin)
    {
        if (property == null)
            throw new ArgumentNullException(nameof(property));
        if (property == BindingContextProperty)
        {
            if (origin == Origin.Style)
                return;
            var before = BindingContext;
            _hasLocalContext = true;
            _localContext = value;
            if (!ReferenceEquals(before, value))
                ContextChanged();
            return;
        }
        if (!BindableProperty.TryConvert(ref value, property.ReturnType)
            || (property.ValidateValue != null && !property.ValidateValue(this, value)))
            throw new ArgumentException($"Value is an invalid value for {property.PropertyName}", nameof(value));
        if (property.CoerceValue != null)
            value = property.CoerceValue(this, value);

        var slot = GetSlot(property);
        if (origin == Origin.Style && slot.IsSet && !slot.FromStyle)
            return;
        var binding = slot.Binding;
        if (origin == Origin.Local && binding != null && binding.Mode is BindingMode.OneWay or BindingMode.OneTime)
        {
            binding.Detach();
            slot.Binding = binding = null;
        }
        slot.IsSet = true;
        slot.FromStyle = origin == Origin.Style;
        var old = slot.Value;
        if (Equals(old, value))
            return;
        // Only the property's own changing callback runs here; MAUI's BindableObject also raises a
        // PropertyChanging event, which this stub does not declare.
        property.PropertyChanging?.Invoke(this, old, value);
        slot.Value = value;
        OnPropertyChanged(property.PropertyName);
        property.PropertyChanged?.Invoke(this, old, value);
        if (origin != Origin.Binding)
            binding?.TargetChanged();
    }

    Slot GetSlot(BindableProperty property)
    {
        if (!_slots.TryGetValue(property, out var slot))
            _slots[property] = slot = new Slot { Value = property.GetDefault(this) };
        return slot;
    }

    internal void InheritContext(object context)
    {
        var before = BindingContext;
        _inheritedContext = context;
        if (GetBinding(BindingContextProperty) is { } own)
            own.Resolve();
        if (!_hasLocalContext && !ReferenceEquals(before, context))
            ContextChanged();
    }

    void ContextChanged()
    {
        foreach (var binding in Bindings(b => b.UsesContext))
            binding.Resolve();
        OnPropertyChanged(nameof(BindingContext));
        OnBindingContextChanged();
    }

    internal void RefreshRelativeBindings()
    {
        foreach (var binding in Bindings(b => b.IsRelative))
            binding.Resolve();
    }

    BindingExpression GetBinding(BindableProperty property) => _slots.TryGetValue(property, out var s) ? s.Binding : null;

    BindingExpression[] Bindings(Func<BindingExpression, bool> which) =>
        _slots.Where(s => s.Value.Binding != null && s.Key != BindingContextProperty && which(s.Value.Binding))
            .Select(s => s.Value.Binding).ToArray();

    protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
