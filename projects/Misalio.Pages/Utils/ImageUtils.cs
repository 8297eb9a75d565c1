/*
 * Declares two attached string properties that views can carry, an image resource name and a CSS
 * snippet, and reads the text of a resource embedded in any loaded assembly.
 */
using System.Reflection;
using Microsoft.Maui.Controls;

namespace Utils;

public static class ImageUtils
{
    // Имя картинки из ресурсов приложения ("step1_gray.png").
    public static readonly BindableProperty ResourceProperty = BindableProperty.CreateAttached("Resource", typeof(string), typeof(ImageUtils), null);

    // Фон и рамка CssView: "background:#F2F5FA;border-radius:6px;".
    public static readonly BindableProperty CssProperty = BindableProperty.CreateAttached("Css", typeof(string), typeof(ImageUtils), null);

    public static void SetResource(BindableObject bindable, string value) => bindable.SetValue(ResourceProperty, value);

    public static void SetCss(BindableObject bindable, string value) => bindable.SetValue(CssProperty, value);

    /// <summary>
    /// Takes the first match in the order GetAssemblies returns, where a resource matches if its
    /// full name equals name or ends with "." + name. Example: "page.html" finds
    /// "Misalio.Resources.page.html" but not "xpage.html". First throws InvalidOperationException
    /// when nothing matches.
    /// </summary>
    public static string GetText(string name)
    {
        var (assembly, resource) = AppDomain.CurrentDomain.GetAssemblies()
            .Where(it => !it.IsDynamic)
            .SelectMany(it => it.GetManifestResourceNames().Select(resource => (it, resource)))
            .First(it => it.resource == name || it.resource.EndsWith("." + name));
        using var reader = new StreamReader(assembly.GetManifestResourceStream(resource));
        return reader.ReadToEnd();
    }
}
