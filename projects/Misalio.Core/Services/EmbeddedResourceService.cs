/*
 * Finds embedded resources by the end of their manifest name across the assemblies of all given
 * profiles, caches each name it finds, and returns the resource as a stream or a byte array.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Services
{
    public class EmbeddedResourceService
    {
        private readonly Assembly[] _assemblies;

        private readonly Dictionary<string, (string, Assembly)> _infoCache = new Dictionary<string, (string, Assembly)>();

        public EmbeddedResourceService(IEnumerable<EmbeddedResourceProfile> profiles)
        {
            _assemblies = profiles.SelectMany(it => it.Assemblies).ToArray();
        }

        public Stream GetStream(string name)
        {
            var (resourceName, assembly) = GetInfo(name);
            // Gives null when nothing matched, because GetInfo then returns a null assembly.
            return assembly?.GetManifestResourceStream(resourceName);
        }

        public byte[] GetBytes(string name)
        {
            var stream = GetStream(name);
            if (stream == null)
                return null;
            // Disposing the reader also closes the stream; the whole length is read in one call.
            using (var reader = new BinaryReader(stream))
            {
                return reader.ReadBytes((int)stream.Length);
            }
        }

        private (string, Assembly) GetInfo(string name)
        {
            if (_infoCache.TryGetValue(name, out var info))
                return info;
            foreach (var assembly in _assemblies)
            {
                foreach (var resourceName in assembly.GetManifestResourceNames())
                {
                    // Any manifest name ending in the requested name matches regardless of case,
                    // and the first in assembly and resource order wins; e.g. "click.mp3" matches
                    // "App.Sounds.Click.mp3".
                    if (resourceName.EndsWith(name, StringComparison.OrdinalIgnoreCase))
                    {
                        info = (resourceName, assembly);
                        _infoCache[name] = info;
                        return info;
                    }
                }
            }
            // Misses are not cached, so each lookup of an unknown name scans every assembly again.
            return (null, null);
        }
    }
}
