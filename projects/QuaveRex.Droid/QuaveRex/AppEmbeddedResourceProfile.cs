/*
 * Declares which assembly the Misalio embedded resource lookup should load resources from.
 */
using System.Reflection;
using Misalio.Resources;
using Services;

namespace QuaveRex;

internal class AppEmbeddedResourceProfile : EmbeddedResourceProfile
{
    public override Assembly[] Assemblies => new[] { typeof(MisalioResourceAssemblyType).Assembly };
}
