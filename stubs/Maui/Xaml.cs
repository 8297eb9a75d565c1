// Stand-in for .NET MAUI Controls: the XAML services the hand-written InitializeComponent methods call.
using System;
using System.Collections.Generic;

namespace Microsoft.Maui.Controls.Xaml;

public interface IMarkupExtension
{
    object ProvideValue(IServiceProvider serviceProvider);
}

public interface IMarkupExtension<out T> : IMarkupExtension
{
    new T ProvideValue(IServiceProvider serviceProvider);
}

public interface IProvideValueTarget
{
    object TargetObject { get; }
    object TargetProperty { get; }
}

public interface IProvideParentValues : IProvideValueTarget
{
    IEnumerable<object> ParentObjects { get; }
}

public interface IReferenceProvider
{
    object FindByName(string name);
}

[Flags]
public enum XamlCompilationOptions { Skip = 1 << 0, Compile = 1 << 1 }

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
public sealed class XamlCompilationAttribute : Attribute
{
    public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) => XamlCompilationOptions = xamlCompilationOptions;

    public XamlCompilationOptions XamlCompilationOptions { get; set; }
}

public sealed class BindingExtension : IMarkupExtension<BindingBase>
{
    public string Path { get; set; } = ".";
    public BindingMode Mode { get; set; }
    public IValueConverter Converter { get; set; }
    public object ConverterParameter { get; set; }
    public string StringFormat { get; set; }
    public object Source { get; set; }

    /// <summary>
    /// A plain Binding is built here. MAUI's version also sets TargetNullValue and FallbackValue,
    /// and returns TypedBinding when one is set.
    /// </summary>
    public BindingBase ProvideValue(IServiceProvider serviceProvider) =>
        new Binding(Path, Mode, Converter, ConverterParameter, StringFormat, Source);

    object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
}
