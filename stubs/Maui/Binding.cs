// Stand-in for .NET MAUI Controls: bindings (path, source, templated parent, converter, string format, modes).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Microsoft.Maui.Controls;

public interface IValueConverter
{
    object Convert(object value, Type targetType, object parameter, CultureInfo culture);
    object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
}

public abstract class BindingBase
{
    internal BindingBase() { }

    public BindingMode Mode { get; set; }
    public string StringFormat { get; set; }
}

public sealed class Binding : BindingBase
{
    public Binding() { }

    public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null,
        object converterParameter = null, string stringFormat = null, object source = null)
    {
        Path = path ?? throw new ArgumentNullException(nameof(path));
        Mode = mode;
        Converter = converter;
        ConverterParameter = converterParameter;
        StringFormat = stringFormat;
        Source = source;
    }

    public string Path { get; set; } = ".";
    public IValueConverter Converter { get; set; }
    public object ConverterParameter { get; set; }
    public object Source { get; set; }
}

public sealed class RelativeBindingSource
{
    RelativeBindingSource() { }

    /// <summary>
    /// Only TemplatedParent exists here; MAUI's RelativeBindingSource also offers Self and ancestor
    /// lookups.
    /// </summary>
    public static RelativeBindingSource TemplatedParent { get; } = new RelativeBindingSource();
}

sealed class BindingExpression
{
    readonly BindableObject _target;
    readonly BindableProperty _property;
    readonly Binding _binding;
    readonly string[] _parts;
    readonly List<(INotifyPropertyChanged Source, string Name)> _subscriptions = new List<(INotifyPropertyChanged, string)>();
    object _source;
    bool _resolved, _applying, _writing;

    public BindingExpression(BindableObject target, BindableProperty property, Binding binding)
    {
        _target = target;
        _property = property;
        _binding = binding;
        var path = binding.Path?.Trim();
        // Paths are split on dots only, and FindProperty skips indexed properties, so indexer
        // steps such as "Items[0]" never resolve here, unlike MAUI.
        _parts = string.IsNullOrEmpty(path) || path == "." ? Array.Empty<string>() : path.Split('.').Select(p => p.Trim()).ToArray();
    }

    public BindingMode Mode => _binding.Mode == BindingMode.Default ? _property.DefaultBindingMode : _binding.Mode;
    public bool UsesContext => _binding.Source == null;
    public bool IsRelative => _binding.Source is RelativeBindingSource;

    public void Resolve()
    {
        var source = _binding.Source switch
        {
            null => _property == BindableObject.BindingContextProperty ? _target.InheritedContext : _target.BindingContext,
            RelativeBindingSource => (_target as Element)?.FindTemplatedParent(),
            var explicitSource => explicitSource,
        };
        if (_resolved && ReferenceEquals(source, _source))
            return;
        var first = !_resolved;
        _resolved = true;
        _source = source;
        Unsubscribe();
        if (source == null && first)
            return;
        if (Mode == BindingMode.OneWayToSource)
            WriteBack();
        else
            Apply();
    }

    public void Detach()
    {
        Unsubscribe();
        _resolved = false;
        _source = null;
    }

    public void TargetChanged()
    {
        if (!_applying && Mode is BindingMode.TwoWay or BindingMode.OneWayToSource)
            WriteBack();
    }

    void Apply()
    {
        Unsubscribe();
        if (TryRead(Mode != BindingMode.OneTime, out var value))
        {
            if (_binding.Converter != null)
                value = _binding.Converter.Convert(value, _property.ReturnType, _binding.ConverterParameter, CultureInfo.CurrentCulture);
            if (_binding.StringFormat != null)
                value = string.Format(CultureInfo.CurrentCulture, _binding.StringFormat, value);
        }
        else
            value = null;
        // A failed read or conversion falls back to the property's default; MAUI bindings can also
        // supply FallbackValue and TargetNullValue, which this stub does not have.
        if (!BindableProperty.TryConvert(ref value, _property.ReturnType))
            value = _property.GetDefault(_target);
        _applying = true;
        try { _target.SetValueCore(_property, value, BindableObject.Origin.Binding); }
        finally { _applying = false; }
    }

    bool TryRead(bool subscribe, out object value)
    {
        value = _source;
        if (value == null)
            return false;
        foreach (var part in _parts)
        {
            if (value == null)
                return false;
            if (subscribe && value is INotifyPropertyChanged notifier)
            {
                notifier.PropertyChanged += OnSourceChanged;
                _subscriptions.Add((notifier, part));
            }
            if (!TryGet(value, part, out value))
                return false;
        }
        return true;
    }

    void WriteBack()
    {
        if (_parts.Length == 0 || _source == null)
            return;
        var owner = _source;
        for (var i = 0; i < _parts.Length - 1; i++)
        {
            if (!TryGet(owner, _parts[i], out owner) || owner == null)
                return;
        }
        var clr = FindProperty(owner.GetType(), _parts[^1]);
        if (clr?.SetMethod?.IsPublic != true)
            return;
        var type = clr.PropertyType;
        var value = _target.GetValue(_property);
        if (_binding.Converter != null)
            value = _binding.Converter.ConvertBack(value, type, _binding.ConverterParameter, CultureInfo.CurrentCulture);
        if (!BindableProperty.TryConvert(ref value, type))
            return;
        _writing = true;
        try { clr.SetValue(owner, value); }
        finally { _writing = false; }
    }

    void OnSourceChanged(object sender, PropertyChangedEventArgs e)
    {
        if (_writing)
            return;
        foreach (var (source, name) in _subscriptions)
        {
            if (ReferenceEquals(source, sender) && (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name))
            {
                Apply();
                return;
            }
        }
    }

    void Unsubscribe()
    {
        foreach (var (source, _) in _subscriptions)
            source.PropertyChanged -= OnSourceChanged;
        _subscriptions.Clear();
    }

    static bool TryGet(object owner, string name, out object value)
    {
        var clr = FindProperty(owner.GetType(), name);
        value = clr?.GetValue(owner);
        return clr != null;
    }

    static PropertyInfo FindProperty(Type type, string name) =>
        type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(p => p.Name == name && p.GetMethod?.IsPublic == true && p.GetIndexParameters().Length == 0);
}
