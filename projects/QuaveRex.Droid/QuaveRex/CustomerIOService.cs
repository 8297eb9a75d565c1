/*
 * Provides a static Init hook that receives the Android Application instance.
 */
using Services;

namespace QuaveRex;

using Android.App;
using Android.Runtime;

internal class CustomerIOService
{
    public static void Init(Application applicationContext)
    {
        
    }
}
