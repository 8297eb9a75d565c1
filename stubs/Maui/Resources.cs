// Stand-in for .NET MAUI Controls: styles, resource dictionaries and templates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Microsoft.Maui.Controls;

[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public sealed class ContentPropertyAttribute : Attribute
{
    public ContentPropertyAttribute(string name) => Name = name;

    public string Name { get; }
}

public class Setter
{
    public BindableProperty Property { get; set; }
    public object Value { get; set; }
}

/// <summary>
/// Only TargetType and Setters exist, with no BasedOn, ApplyToDerivedTypes, Class or Triggers as in
/// MAUI's Style. The implicit-style lookup in Element matches TargetType exactly.
/// </summary>
public sealed class Style
{
    public Style(Type targetType) => TargetType = targetType ?? throw new ArgumentNullException(nameof(targetType));

    public Type TargetType { get; }
    public IList<Setter> Setters { get; } = new List<Setter>();
}

public class ResourceDictionary : IDictionary<string, object>
{
    readonly Dictionary<string, object> _own = new Dictionary<string, object>();

    public ICollection<ResourceDictionary> MergedDictionaries { get; } = new List<ResourceDictionary>();

    public Uri Source { get; set; }

    // The XAML behind the source is not loaded: the dictionary only records where it would come from.
    public void SetAndLoadSource(Uri value, string resourcePath, Assembly assembly, System.Xml.IXmlLineInfo lineInfo) => Source = value;

    public void Add(Style implicitStyle) => _own.Add(implicitStyle.TargetType.FullName, implicitStyle);

    public void Add(string key, object value) => _own.Add(key, value);

    public bool TryGetValue(string key, out object value)
    {
        if (_own.TryGetValue(key, out value))
            return true;
        foreach (var merged in MergedDictionaries.Reverse())
        {
            if (merged.TryGetValue(key, out value))
                return true;
        }
        return false;
    }

    public object this[string index]
    {
        get => TryGetValue(index, out var value) ? value : throw new KeyNotFoundException($"The resource '{index}' is not present in the dictionary.");
        set => _own[index] = value;
    }

    public ICollection<string> Keys => _own.Keys;
    public ICollection<object> Values => _own.Values;
    public int Count => _own.Count;
    bool ICollection<KeyValuePair<string, object>>.IsReadOnly => false;

    public bool ContainsKey(string key) => _own.ContainsKey(key);
    public bool Remove(string key) => _own.Remove(key);
    public void Clear() => _own.Clear();
    public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _own.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    ICollection<KeyValuePair<string, object>> Pairs => _own;
    void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) => Pairs.Add(item);
    bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) => Pairs.Contains(item);
    void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => Pairs.CopyTo(array, arrayIndex);
    bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) => Pairs.Remove(item);
}

public class ElementTemplate
{
    internal ElementTemplate() { }

    internal ElementTemplate(Func<object> loadTemplate) => LoadTemplate = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate));

    public Func<object> LoadTemplate { get; set; }

    public object CreateContent() =>
        (LoadTemplate ?? throw new InvalidOperationException("LoadTemplate should not be null"))();
}

public class DataTemplate : ElementTemplate
{
    public DataTemplate() { }

    public DataTemplate(Func<object> loadTemplate) : base(loadTemplate) { }
}

public class ControlTemplate : ElementTemplate
{
    public ControlTemplate() { }

    public ControlTemplate(Func<object> createTemplate) : base(createTemplate) { }
}
