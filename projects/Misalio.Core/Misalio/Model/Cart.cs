/*
 * Keeps the cart's items in memory and persists the whole list as JSON in Cfg after every change.
 * The constructor loads the current format. When that is missing or cannot be decoded, it migrates
 * the legacy list, clears it and saves in the current format. Each held item's Changed event is
 * wired to a save, so editing quantity, condition or edition writes the cart without raising the
 * cart's own Changed. Only add, remove and clear raise that event, after saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Misalio.Core.Models;

namespace Misalio.Model;

public class Cart : ICart
{
   private readonly List<CartItem2> _items;
   private readonly Cfg _cfg;

   public Cart(Cfg cfg)
   {
      _cfg = cfg;
      _items = LoadItems();
      if(_items == null)
      {
         // Migration runs only when the current format yields nothing. An absent legacy list gives
         // an empty cart, and clearing the legacy entry afterwards keeps the migration from
         // repeating.
         _items = LoadLegacyItems() ?? new List<CartItem2>();
         ClearLegacyItems();
         SaveItems(_items);
      }

      // Subscribing ties loaded items to persistence; Add does the same for new items, and Remove
      // and Clear unsubscribe so detached items no longer save the cart.
      foreach(var item in _items)
      {
         item.Changed += ItemOnChanged;
      }
   }

   private void ItemOnChanged(string obj)
   {
      SaveItems(_items);
   }

   public IReadOnlyList<CartItem2> Items => _items;

   public bool Contains(string isbn13)
   {
      return _items.Any(it => it.ISBN13 == isbn13);
   }

   public void Add(CartItem2 item)
   {
      // Items are unique by ISBN13. Adding a duplicate is ignored, with no save and no Changed
      // event, even if its quantity or condition differ.
      if (Contains(item.ISBN13))
      {
         return;
      }

      _items.Add(item);
      item.Changed += ItemOnChanged;

      SaveItems(_items);
      Changed?.Invoke();
   }

   public void Remove(string isbn13)
   {
      var item = _items.FirstOrDefault(it => it.ISBN13 == isbn13);
      if (item == null)
      {
         return;
      }

      item.Changed -= ItemOnChanged;
      _items.Remove(item);

      SaveItems(_items);
      Changed?.Invoke();
   }

   public event Action Changed;

   public void Clear()
   {
      // An empty cart returns early, so clearing it saves nothing and raises no Changed.
      if(_items.Count == 0)
      {
         return;
      }

      foreach (var item in _items)
      {
         item.Changed -= ItemOnChanged;
      }

      _items.Clear();

      SaveItems(_items);
      Changed?.Invoke();
   }

   private List<CartItem2> LoadItems()
   {
      var json = _cfg.CartItemsJson;
      if(json == null)
      {
         return null;
      }

      var list = AKJson.DecodeOrNull<List<Dictionary<string, object>>>(json);
      if(list == null)
      {
         return null;
      }

      var result = new List<CartItem2>();
      foreach (var dictionary in list)
      {
         // Entries without a string ISBN13 are dropped. Missing fields fall back to quantity 1,
         // Good, UsEdition and not first in cart.
         var isbn13 = dictionary.GetString(nameof(CartItem2.ISBN13), null);
         if(isbn13 != null)
         {
            var quantity = dictionary.GetInt(nameof(CartItem2.Quantity), 1);
            var condition = dictionary.GetEnum<ConditionTypes>(nameof(CartItem2.Condition), ConditionTypes.Good);
            var edition = dictionary.GetEnum<EditionTypes>(nameof(CartItem2.Edition), EditionTypes.UsEdition);
            var firstInCart = dictionary.GetBool(nameof(CartItem2.FirstInCart), false);
            var item = new CartItem2(isbn13, quantity, condition, edition, firstInCart);
            result.Add(item);
         }
      }
      return result;
   }

   private List<CartItem2> LoadLegacyItems()
   {
      var json = _cfg.CartLegacyItemsJson;
      if(json == null)
      {
         return null;
      }

#pragma warning disable CS0618
      var list = AKJson.DecodeOrNull<List<BookInfoResponse.Result>>(json);
#pragma warning restore CS0618
      if(list == null)
      {
         return null;
      }

      var result = new List<CartItem2>();
      foreach (var it in list)
      {
         // Legacy entries hold condition and edition as numbers, which are cast straight to the
         // enums, and they carry no first-in-cart flag, so false is used.
         var item = new CartItem2(it.isbn13, it.quantity, (ConditionTypes) it.condition, (EditionTypes) it.edition, false);
         result.Add(item);
      }

      return result;
   }

   private void ClearLegacyItems()
   {
      _cfg.CartLegacyItemsJson = null;
   }

   private void SaveItems(IReadOnlyCollection<CartItem2> items)
   {
      var r = new List<Dictionary<string, object>>();
      foreach (var value in items)
      {
         var dictionary = new Dictionary<string, object>();

         dictionary.WriteString(nameof(CartItem2.ISBN13), value.ISBN13);
         dictionary.WriteInt(nameof(CartItem2.Quantity), value.Quantity);
         // Enums are written by name, which GetEnum reads back through its string branch.
         dictionary.WriteEnum(nameof(CartItem2.Condition), value.Condition);
         dictionary.WriteEnum(nameof(CartItem2.Edition), value.Edition);
         dictionary.WriteBool(nameof(CartItem2.FirstInCart), value.FirstInCart);

         r.Add(dictionary);
      }

      _cfg.CartItemsJson = AKJson.Encode(r);
   }
}
