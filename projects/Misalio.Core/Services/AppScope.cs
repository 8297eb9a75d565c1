/*
 * A small service container keyed by type. Each type registered with RegisterCtor is built once,
 * on its first Get, by a constructor function that receives the scope, so it can Get its own
 * dependencies. AsInterface adds the same instance under an interface key.
 */
using System;
using System.Collections.Generic;

namespace Services
{
    public class AppScope
    {
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();

        public Registration<T> RegisterCtor<T>(Func<AppScope, T> ctor) where T : class
        {
            // Lazy makes the constructor run at most once; registering the same type again
            // replaces its factory with a new Lazy.
            var instance = new Lazy<T>(() => ctor(this));
            _factories[typeof(T)] = () => instance.Value;
            return new Registration<T>(this, instance);
        }

        public T Get<T>()
        {
            // Asking for a type never registered throws KeyNotFoundException.
            return (T)_factories[typeof(T)]();
        }

        public class Registration<T> where T : class
        {
            private readonly AppScope _scope;
            private readonly Lazy<T> _instance;

            internal Registration(AppScope scope, Lazy<T> instance)
            {
                _scope = scope;
                _instance = instance;
            }

            /// <summary>
            /// The interface key shares the class's Lazy, so both keys return one object; a class
            /// not implementing TInterface fails with InvalidCastException at Get.
            /// </summary>
            public Registration<T> AsInterface<TInterface>()
            {
                _scope._factories[typeof(TInterface)] = () => _instance.Value;
                return this;
            }
        }
    }
}
