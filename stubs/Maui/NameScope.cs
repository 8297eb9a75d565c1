// Stand-in for .NET MAUI Controls: name scopes of the hand-written InitializeComponent methods.
using System;
using System.Collections.Generic;

namespace Microsoft.Maui.Controls.Internals;

public interface INameScope
{
    object FindByName(string name);
    void RegisterName(string name, object scopedElement);
    void UnregisterName(string name);
}

public class NameScope : INameScope
{
    public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), null);

    readonly Dictionary<string, object> _names = new Dictionary<string, object>();

    public object FindByName(string name) => _names.TryGetValue(name, out var element) ? element : null;

    public void RegisterName(string name, object scopedElement)
    {
        if (_names.ContainsKey(name))
            throw new ArgumentException($"An element with the key '{name}' already exists in NameScope", nameof(name));
        _names[name] = scopedElement;
    }

    public void UnregisterName(string name) => _names.Remove(name);

    public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);

    public static void SetNameScope(BindableObject bindable, INameScope value)
    {
        if (bindable.GetValue(NameScopeProperty) == null)
            bindable.SetValue(NameScopeProperty, value);
    }
}
