/*
 * A View whose virtual OnDraw does nothing until overridden.
 */
using Microsoft.Maui.Controls;

namespace NORNERIO;

public class CustomView : View
{
   public virtual void OnDraw(Graphics g)
   {
   }
}
