namespace Widgets.DroidLib
{
    public class Resource : _Microsoft.Android.Resource.Designer.Resource
    {
	}
}
