/*
 * Uses font size 7 instead of 9 for counts of 100 or more.
 */
namespace Misalio.Pages2
{
    internal class MenuViewModel
    {
        public static int GetFontSize(int count)
        {
            return count < 100 ? 9 : 7;
        }
    }
}
