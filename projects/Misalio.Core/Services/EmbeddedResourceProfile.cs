/*
 * Supplies the assemblies whose embedded resources EmbeddedResourceService searches.
 */
using System.Reflection;

namespace Services
{
    public abstract class EmbeddedResourceProfile
    {
        public abstract Assembly[] Assemblies { get; }
    }
}
