/*
 * Cart contract: read-only items, plus lookup, add and remove by ISBN-13, and clear.
 */
using System.Collections.Generic;
using Misalio.Core;

namespace Misalio.Model;

public interface ICart
{
   IReadOnlyList<CartItem2> Items { get; }
   bool Contains(string isbn13);
   void Add(CartItem2 item);
   void Remove(string isbn13);
   void Clear();
}
