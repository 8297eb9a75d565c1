/*
 * Row view model for one cart item in the cart page. It starts with a saved price, then loads the
 * book description and a fresh price asynchronously. It listens to the item's Changed event to
 * re-raise the condition and edition flags and reprice. Deleting the row, preparing a dialog and
 * changing the quantity from the picker are all forwarded to the parent page view model, which
 * checks availability before a quantity is applied.
 */
using System;
using Misalio.Core;
using Misalio.Core.Models;
using Misalio.Core.Services;
using Misalio.Model;
using Microsoft.Maui.Graphics.Text;
using Utils;
using ConditionTypesExt = Misalio.Core.Models.ConditionTypesExt;

namespace Misalio.Pages2
{
    internal class CartPageItemViewModel : NotifyPropertyChanged
    {
        private readonly CartPage2ViewModel _parent;
        private readonly TrackerComponent _tracker;
        private readonly IBookInfoService _bookInfoService;
        private BookDescription _bookDescription;
        private double _costTotal;

        public CartPage2ViewModel ParentVm => _parent;

        public CartItem2 CartItem { get; }

        public string ISBN13 => CartItem.ISBN13;

        public string ISBN10 => _bookDescription?.ISBN10;

        public string ImageUrl => _bookDescription?.ImageUrl;

        public string Title => _bookDescription?.Title;

        public int Quantity => CartItem.Quantity;

        public string BookCover => _bookDescription?.BookCover;

        public double CostTotal
        {
            get => _costTotal;
            private set => Setter(ref _costTotal, value);
        }

        public bool IsNew => CartItem.Condition == ConditionTypes.New;

        public bool IsGood => CartItem.Condition == ConditionTypes.Good;
        
        public bool IsAverage => CartItem.Condition == ConditionTypes.Acceptable;

        public string ConditionText => CartItem.Condition.ToHumanString();

        public bool IsUsEdition => CartItem.Edition == EditionTypes.UsEdition;
        
        public bool IsInternationalEdition => CartItem.Edition == EditionTypes.InternationalEdition;
        
        public bool IsInstructorEdition => CartItem.Edition == EditionTypes.InstructorEdition;

        public Action Delete => OnDelete;
        public Action PrepareForDialog => OnPrepareForDialog;
        public Action<object> SetBookConditionAction => OnSetBookCondition;

        public Action<object> SetBookEditionAction => OnSetBookEdition;

        public Action OpenConditionInfo => _parent.OpenConditionInfo;

        public CartPageItemViewModel(CartItem2 item, CartPage2ViewModel parent,
            TrackerComponent tracker,
            IBookInfoService bookInfoService)
        {
            CartItem = item;
            _parent = parent;
            _tracker = tracker;
            _bookInfoService = bookInfoService;
            // Shows the saved price at once; Init replaces it after the async lookups.
            CostTotal = _bookInfoService.GetPriceSaved(CartItem.ISBN13);
            Init();
            item.Changed += ItemOnPropertyChanged;
        }

        /// <summary>
        /// Async void, so the constructor returns before the description and price arrive.
        /// </summary>
        private async void Init()
        {
            _bookDescription = await _bookInfoService.GetBookDescriptionAsync(CartItem.ISBN13, CartItem.FirstInCart);
            RaiseChanged(nameof(ImageUrl));
            RaiseChanged(nameof(Title));
            RaiseChanged(nameof(ISBN10));
            RaiseChanged(nameof(BookCover));
            CostTotal = await CartUtils.GetPriceAsync(CartItem, _bookInfoService);
        }
        
        /// <summary>
        /// Each handled property reprices the row. Edition and condition changes first refresh
        /// their flag properties, while Quantity is raised only after the new price is set.
        /// </summary>
        private async void ItemOnPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(CartItem.Edition):
                    RaiseChanged(nameof(IsUsEdition));
                    RaiseChanged(nameof(IsInternationalEdition));
                    RaiseChanged(nameof(IsInstructorEdition));
                    CostTotal = await CartUtils.GetPriceAsync(CartItem, _bookInfoService);
                    break;
                
                case nameof(CartItem.Condition):
                    RaiseChanged(nameof(IsNew));
                    RaiseChanged(nameof(IsGood));
                    RaiseChanged(nameof(IsAverage));
                    RaiseChanged(nameof(ConditionText));
                    CostTotal = await CartUtils.GetPriceAsync(CartItem, _bookInfoService);
                    break;
                
                case nameof(CartItem.Quantity):
                    CostTotal = await CartUtils.GetPriceAsync(CartItem, _bookInfoService);
                    RaiseChanged(nameof(Quantity));
                    break;
            }
        }

        private void OnSetBookCondition(object obj)
        {
            // Only a string that parses as a condition is tracked and applied; other values are
            // ignored.
            if (ConditionTypesExt.TryParse(obj as string, out var result))
            {
                _tracker.TrackEvent("ConditionChanged",
                    "isbn", ISBN13,
                    "condition", result);
                
                CartItem.Condition = result;
            }
        }

        /// <summary>
        /// Goes through the parent, which remembers this row and clamps the quantity to
        /// availability.
        /// </summary>
        public void SetBookQuantityFromPicker(string text)
        {
            _parent.PrepareForDialog(this);
            _parent.ChangeQuantityAction(text);
        }

        /// <summary>
        /// A quantity of 0 removes the item from the cart instead of storing zero.
        /// </summary>
        public void SetBookQuantity(int n)
        {
            if (n == 0)
            {
                OnDelete();
                return;
            }
            CartItem.Quantity = n;
        }

        private void OnSetBookEdition(object obj)
        {
            if (obj is not string edition) return;

            _tracker.TrackEvent("EditionChanged",
                "isbn", ISBN13,
                "edition", edition);

            // Maps the UI strings to edition values, with "InstructorsEdition" giving
            // InstructorEdition. An unrecognised string is still tracked but leaves the edition
            // unchanged.
            switch (edition)
            {
                case "UsEdition":
                    CartItem.Edition = EditionTypes.UsEdition;
                    break;
                case "InternationalEdition":
                    CartItem.Edition = EditionTypes.InternationalEdition;
                    break;
                case "InstructorsEdition":
                    CartItem.Edition = EditionTypes.InstructorEdition;
                    break;
            }
        }

        internal void RaiseQuantityChanged()
        {
            RaiseChanged(nameof(Quantity));
        }

        private void OnDelete()
        {
            // Deletion is done by the parent, which updates the cart, the summary and the row
            // list.
            _parent?.DeleteBook(CartItem);
        }

        private void OnPrepareForDialog()
        {
            _parent?.PrepareForDialog(this);
        }
    }
}
