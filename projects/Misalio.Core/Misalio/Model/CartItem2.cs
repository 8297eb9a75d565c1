/*
 * Mutable cart line for one ISBN-13. The ISBN and first-in-cart flag are fixed at construction.
 * Quantity, condition and edition raise Changed with the property's name only when the new value
 * differs; Cart uses this to persist edits, and assigning the same value raises nothing.
 */
using System;
using Misalio.Core.Models;

namespace Misalio.Model;

public class CartItem2(string isbn13, int quantity, ConditionTypes condition, EditionTypes edition, bool firstInCart)
{
   private int _quantity = quantity;
   private ConditionTypes _condition = condition;
   private EditionTypes _edition = edition;

   public event Action<string> Changed;

   public string ISBN13 { get; } = isbn13;
   public bool FirstInCart { get; } = firstInCart;

   public int Quantity
   {
      get => _quantity;
      set
      {
         if (_quantity != value)
         {
            _quantity = value;
            Changed?.Invoke(nameof(Quantity));
         }
      }
   }

   public ConditionTypes Condition
   {
      get => _condition;
      set
      {
         if (_condition != value)
         {
            _condition = value;
            Changed?.Invoke(nameof(Condition));
         }
      }
   }

   public EditionTypes Edition
   {
      get => _edition;
      set
      {
         if (_edition != value)
         {
            _edition = value;
            Changed?.Invoke(nameof(Edition));
         }
      }
   }

   public override string ToString()
   {
      // FirstInCart is left out of the text form.
      return $"{nameof(CartItem2)}({ISBN13}, {_quantity}, {_condition}, {_edition})";
   }
}
