// Stand-in for .NET MAUI Controls: the platform the configuration API names.

namespace Microsoft.Maui.Controls.PlatformConfiguration;

public sealed class Android : IConfigPlatform { }
