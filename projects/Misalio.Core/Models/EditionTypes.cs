/*
 * Edition variants that a price can be requested for through GetPrice.
 */
namespace Misalio.Core.Models
{
    public enum EditionTypes
    {
        UsEdition,
        InternationalEdition,
        InstructorEdition,
    }
}
