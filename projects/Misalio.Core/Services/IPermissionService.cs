/*
 * An empty interface with no members.
 */
namespace Services
{
    public interface IPermissionService
    {
    }
}
