using _Microsoft.Android.Resource.Designer;

namespace Services.Maui;

public class Resource : _Microsoft.Android.Resource.Designer.Resource
{
}
