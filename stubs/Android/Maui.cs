// Stand-in for AndroidX.AppCompat and MAUI's Android side (MauiAppCompatActivity, MauiApplication, MauiApp, ViewHandler): the activity shows the
// application's MainPage through the registered handlers; nothing else of a MAUI window is made.
using System;
using System.Collections.Generic;

namespace AndroidX.AppCompat.App
{
    public abstract class AppCompatDelegate : Java.Lang.Object
    {
        public const int ModeNightNo = 1;
        public static int DefaultNightMode { get; set; } = -1;
    }

    public class AppCompatActivity : Android.App.Activity { }
}

namespace AndroidX.AppCompat.View
{
    using Android.Content;

    public class ContextThemeWrapper : ContextWrapper
    {
        /// <summary>
        /// The theme resource is ignored here; AndroidX applies it to the wrapped context.
        /// </summary>
        public ContextThemeWrapper(Context? @base, int themeResId) : base(@base) { }
    }
}

namespace Microsoft.Maui
{
    using Android.Runtime;
    using Microsoft.Maui.Hosting;

    // From OnCreate on, shows Application.Current.MainPage as its content view, as MAUI's window does: a ContentPage
    // whose Content has a registered handler is shown by that handler's platform view; any other page shows nothing.
    // The back key goes to that page.
    public class MauiAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        private IElementHandler? _handler;

        protected override void OnCreate(Android.OS.Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (Microsoft.Maui.Controls.Application.Current is not { } app)
                return;
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(app.MainPage))
                    RunOnUiThread(() => Show(app.MainPage));
            };
            Show(app.MainPage);
        }

        private void Show(Microsoft.Maui.Controls.Page? page)
        {
            _handler?.DisconnectHandler();
            _handler = null;
            var services = MauiApplication.Current?.Services;
            if (page is Microsoft.Maui.Controls.ContentPage { Content: { } content }
                && services?.GetService(typeof(IMauiHandlersFactory)) is IMauiHandlersFactory factory
                && factory.GetHandler(content.GetType()) is { } handler)
            {
                handler.SetMauiContext(new MauiContext(services, this));
                handler.SetVirtualView(content);
                _handler = handler;
            }
            SetContentView(_handler?.PlatformView as Android.Views.View);
        }

        // The activity finishes when the page leaves the back key to it.
        public override void OnBackPressed()
        {
            if (Microsoft.Maui.Controls.Application.Current?.MainPage?.SendBackButtonPressed() != true)
                base.OnBackPressed();
        }
    }

    public abstract class MauiApplication : Android.App.Application
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership) => Current = this;

        public static MauiApplication? Current { get; private set; }

        // From CreateMauiApp, in OnCreate.
        public IServiceProvider? Services { get; protected set; }

        protected abstract MauiApp CreateMauiApp();

        public override void OnCreate() => Services = CreateMauiApp().Services;
    }

    public interface IMauiContext
    {
        IServiceProvider Services { get; }
        Android.Content.Context? Context { get; }
    }

    public class MauiContext : IMauiContext
    {
        public MauiContext(IServiceProvider services, Android.Content.Context context) => (Services, Context) = (services, context);
        public IServiceProvider Services { get; }
        public Android.Content.Context? Context { get; }
    }

    public interface IElementHandler
    {
        object? PlatformView { get; }
        object? VirtualView { get; }
        IMauiContext? MauiContext { get; }
        void SetMauiContext(IMauiContext mauiContext);
        void SetVirtualView(object view);
        void DisconnectHandler();
    }

    public interface IMauiHandlersFactory
    {
        IElementHandler? GetHandler(Type type);
    }
}

namespace Microsoft.Maui.Handlers
{
    // Creates (and connects) its platform view when it first gets a virtual view; Context is the MauiContext's.
    public abstract class ViewHandler<TVirtualView, TPlatformView> : IElementHandler
        where TVirtualView : class
        where TPlatformView : Android.Views.View
    {
        private TPlatformView? _platformView;

        public TVirtualView? VirtualView { get; private set; }
        public TPlatformView PlatformView => _platformView ?? throw new InvalidOperationException("No platform view yet");
        public IMauiContext? MauiContext { get; private set; }
        public Android.Content.Context Context => MauiContext?.Context ?? throw new InvalidOperationException("No MauiContext");
        object? IElementHandler.PlatformView => _platformView;
        object? IElementHandler.VirtualView => VirtualView;

        public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;

        /// <summary>
        /// No property mapper runs and nothing links the view back to the handler here, unlike
        /// MAUI, whose SetVirtualView maps every property onto the platform view.
        /// </summary>
        public virtual void SetVirtualView(object view)
        {
            VirtualView = (TVirtualView)view;
            if (_platformView == null)
                ConnectHandler(_platformView = CreatePlatformView());
        }

        public void DisconnectHandler()
        {
            if (_platformView != null)
                DisconnectHandler(_platformView);
            (_platformView, VirtualView) = (null, null);
        }

        protected abstract TPlatformView CreatePlatformView();
        protected virtual void ConnectHandler(TPlatformView platformView) { }
        protected virtual void DisconnectHandler(TPlatformView platformView) { }
    }
}

namespace Microsoft.Maui.Hosting
{
    public interface IMauiHandlersCollection
    {
        IMauiHandlersCollection AddHandler(Type viewType, Type handlerType);
    }

    public static class MauiHandlersCollectionExtensions
    {
        public static IMauiHandlersCollection AddHandler<TType, TTypeRender>(this IMauiHandlersCollection handlersCollection)
            where TType : class where TTypeRender : IElementHandler
            => handlersCollection.AddHandler(typeof(TType), typeof(TTypeRender));
    }

    public sealed class MauiAppBuilder
    {
        private readonly HandlerRegistry _handlers = new();

        internal MauiAppBuilder() { }

        public MauiAppBuilder ConfigureMauiHandlers(Action<IMauiHandlersCollection>? configureDelegate)
        {
            configureDelegate?.Invoke(_handlers);
            return this;
        }

        public MauiApp Build() => new(_handlers);

        // As a factory: a new handler for the view type or its nearest registered base type.
        private sealed class HandlerRegistry : IMauiHandlersCollection, IMauiHandlersFactory, IServiceProvider
        {
            private readonly Dictionary<Type, Type> _map = new();

            public IMauiHandlersCollection AddHandler(Type viewType, Type handlerType)
            {
                _map[viewType] = handlerType;
                return this;
            }

            public IElementHandler? GetHandler(Type type)
            {
                for (var t = type; t != null; t = t.BaseType)
                    if (_map.TryGetValue(t, out var handler))
                        return (IElementHandler?)Activator.CreateInstance(handler);
                return null;
            }

            /// <summary>
            /// Every service but IMauiHandlersFactory gives null here, where MAUI's built app
            /// resolves all registered services.
            /// </summary>
            public object? GetService(Type serviceType) => serviceType == typeof(IMauiHandlersFactory) ? this : null;
        }
    }

    public sealed class MauiApp : IDisposable
    {
        internal MauiApp(IServiceProvider services) => Services = services;

        // Answers IMauiHandlersFactory.
        public IServiceProvider Services { get; }

        /// <summary>
        /// useDefaults is ignored here; MAUI registers its default handlers and services when it is
        /// true.
        /// </summary>
        public static MauiAppBuilder CreateBuilder(bool useDefaults = true) => new();

        /// <summary>
        /// Does nothing here; MAUI disposes the app's service provider.
        /// </summary>
        public void Dispose() { }
    }
}
