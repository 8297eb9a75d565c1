using System;
using System.Collections.Generic;

namespace Utils {
    public class CompositeDisposable : IDisposable {
        private readonly List<IDisposable> _items = new List<IDisposable>();

        public void Add(IDisposable item) => _items.Add(item);

        public void Add(Action dispose) => _items.Add(new ActionDisposable(dispose));

        public void Clear() {
            var items = _items.ToArray();
            _items.Clear();
            foreach (var it in items)
                it.Dispose();
        }

        public void Dispose() => Clear();
    }

    public class ActionDisposable : IDisposable {
        private Action? _dispose;

        public ActionDisposable(Action dispose) {
            _dispose = dispose;
        }

        public void Dispose() {
            var dispose = _dispose;
            _dispose = null;
            dispose?.Invoke();
        }
    }
}
