using System;

namespace Widgets.Core {
    public static class WidgetUtils {
        public static IDisposable Subscribe<T>(BindableValue<T> value, Action handler) => value.Subscribe(handler);
    }

    public static class MathExt {
    }
}
