using _Microsoft.Android.Resource.Designer;
namespace Widgets.Browser.DroidLib
{
    public class Resource : _Microsoft.Android.Resource.Designer.Resource {
    }
}
