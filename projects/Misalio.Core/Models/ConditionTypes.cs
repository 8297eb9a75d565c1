/*
 * Three book conditions, with conversions to and from display text.
 */
namespace Misalio.Core.Models
{
    public enum ConditionTypes
    {
        Acceptable,
        Good,
        New,
    }

    public static class ConditionTypesExt
    {
        /// <summary>
        /// Display names differ from the enum names: Good shows as "Very Good" and New as "Like
        /// New". Any undefined value gives "-".
        /// </summary>
        public static string ToHumanString(this ConditionTypes self)
        {
            switch (self)
            {
                case ConditionTypes.Acceptable: return "Acceptable";
                case ConditionTypes.Good: return "Very Good";
                case ConditionTypes.New: return "Like New";
                default: return "-";
            }
        }

        /// <summary>
        /// Accepts both the enum names and the strings from ToHumanString, so display text parses
        /// back. Matching is case-sensitive.
        /// </summary>
        public static bool TryParse(string str, out ConditionTypes condition)
        {
            switch (str)
            {
                case "Acceptable": condition = ConditionTypes.Acceptable; return true;
                case "Good":
                case "Very Good": condition = ConditionTypes.Good; return true;
                case "New":
                case "Like New": condition = ConditionTypes.New; return true;
                // On failure the out value is still Acceptable, so only the return value tells
                // success.
                default:
                    condition = ConditionTypes.Acceptable;
                    return false;
            }
        }
    }
}
