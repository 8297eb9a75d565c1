// Stand-in for .NET MAUI Controls: the XAML service providers the hand-written InitializeComponent methods build.
using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls.Internals;

namespace Microsoft.Maui.Controls.Xaml.Internals;

public class SimpleValueTargetProvider : IProvideParentValues, IReferenceProvider
{
    readonly object[] _objectAndParents;
    readonly INameScope[] _scopes;

    public SimpleValueTargetProvider(object[] objectAndParents, object targetProperty, INameScope[] scopes, bool notused)
    {
        _objectAndParents = objectAndParents ?? throw new ArgumentNullException(nameof(objectAndParents));
        if (objectAndParents.Length == 0)
            throw new ArgumentException("objectAndParents must hold the target", nameof(objectAndParents));
        TargetProperty = targetProperty;
        _scopes = scopes ?? Array.Empty<INameScope>();
    }

    public object TargetObject => _objectAndParents[0];
    public object TargetProperty { get; }
    public IEnumerable<object> ParentObjects => _objectAndParents;

    public object FindByName(string name)
    {
        foreach (var scope in _scopes)
        {
            if (scope?.FindByName(name) is { } found)
                return found;
        }
        foreach (var parent in _objectAndParents)
        {
            if (parent is BindableObject bindable && NameScope.GetNameScope(bindable)?.FindByName(name) is { } found)
                return found;
        }
        return null;
    }
}

public class XamlServiceProvider : IServiceProvider
{
    readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

    public void Add(Type type, object service) => _services[type] = service;

    public object GetService(Type serviceType) => _services.TryGetValue(serviceType, out var service) ? service : null;
}
