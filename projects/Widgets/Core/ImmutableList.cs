/*
 * Provides a read-only list over an array. Implicit conversions let a single item, an array, or a
 * tuple of two to seven lists stand where a list is expected, and collection expressions build one
 * as well. Each public way in fills a new array, so later changes to a source array do not reach
 * the list; tuples are joined in element order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Widgets.Core {
    /// <summary>
    /// Lets collection expressions such as [a, b] build the list through ImmutableListExt.Create.
    /// </summary>
    [CollectionBuilder(typeof(ImmutableListExt), nameof(ImmutableListExt.Create))]
    public sealed class ImmutableList<T> : IReadOnlyList<T> {
        /// <summary>
        /// One shared empty instance with Count 0.
        /// </summary>
        public static readonly ImmutableList<T> Empty = new ImmutableList<T>(Array.Empty<T>());

        private readonly T[] _items;

        /// <summary>
        /// Keeps the given array without copying; the public ways in below pass fresh arrays.
        /// </summary>
        internal ImmutableList(T[] items) {
            _items = items;
        }

        public int Count => _items.Length;

        public T this[int index] => _items[index];

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)_items).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private static ImmutableList<T> Join(params ImmutableList<T>[] lists)
            => new ImmutableList<T>(lists.SelectMany(it => it._items).ToArray());

        /// <summary>
        /// A single item becomes a one-element list.
        /// </summary>
        public static implicit operator ImmutableList<T>(T item) => new ImmutableList<T>(new[] { item });

        public static implicit operator ImmutableList<T>(T[] items) => new ImmutableList<T>(items.ToArray());

        /// <summary>
        /// Example: lists [a] and [b, c] in a tuple join into [a, b, c].
        /// </summary>
        public static implicit operator ImmutableList<T>((ImmutableList<T>, ImmutableList<T>) t)
            => Join(t.Item1, t.Item2);

        public static implicit operator ImmutableList<T>((ImmutableList<T>, ImmutableList<T>, ImmutableList<T>) t)
            => Join(t.Item1, t.Item2, t.Item3);

        public static implicit operator ImmutableList<T>((ImmutableList<T>, ImmutableList<T>, ImmutableList<T>, ImmutableList<T>) t)
            => Join(t.Item1, t.Item2, t.Item3, t.Item4);

        public static implicit operator ImmutableList<T>((ImmutableList<T>, ImmutableList<T>, ImmutableList<T>, ImmutableList<T>, ImmutableList<T>) t)
            => Join(t.Item1, t.Item2, t.Item3, t.Item4, t.Item5);

        public static implicit operator ImmutableList<T>((ImmutableList<T>, ImmutableList<T>, ImmutableList<T>, ImmutableList<T>, ImmutableList<T>, ImmutableList<T>) t)
            => Join(t.Item1, t.Item2, t.Item3, t.Item4, t.Item5, t.Item6);

        public static implicit operator ImmutableList<T>((ImmutableList<T>, ImmutableList<T>, ImmutableList<T>, ImmutableList<T>, ImmutableList<T>, ImmutableList<T>, ImmutableList<T>) t)
            => Join(t.Item1, t.Item2, t.Item3, t.Item4, t.Item5, t.Item6, t.Item7);
    }

    public static class ImmutableListExt {
        public static ImmutableList<T> Create<T>(ReadOnlySpan<T> items) => new ImmutableList<T>(items.ToArray());

        public static ImmutableList<T> ToImmutableList<T>(this IEnumerable<T> items) => new ImmutableList<T>(items.ToArray());
    }
}
