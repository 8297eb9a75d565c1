/*
 * Callbacks for opening the cart, profile and settings, for search text changes and submission,
 * for barcode scan results, for confirming or cancelling a book, and for the auto-add and torch
 * toggles.
 */
using Misalio.Core.Models;
using Widgets.Camera;

namespace CalroVio.NewPages;

interface IHomePageListener
{
   void OpenCart();

   void OpenProfile();

   void OnTextChanged(string value);

   void OnSearch(string value);

   void OnBarcodeScanned(FrameResult value);

   void OnBookConfirmed(ISBN value);

   void OnBookConfirmationCancelled();

   void OnAutoAddToCartChanged(bool value);

   void OnTorchChanged(bool value);

   void OpenSettings();
}
