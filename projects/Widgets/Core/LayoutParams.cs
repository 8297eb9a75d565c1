using System.Collections.Generic;

namespace Widgets.Core {
    public class LayoutParams {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        public bool TryGetFloatValue(string key, out float value) => _values.TryGetValue(key, out value);

        public LayoutParams SetFloatValue(string key, float value) {
            _values[key] = value;
            return this;
        }
    }
}
