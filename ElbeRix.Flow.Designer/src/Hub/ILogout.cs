/*
 * Single operation that logs the current user out.
 */
namespace ElbeRix.Flow.Designer.Hub
{
    public interface ILogout
    {
        void Logout();
    }
}
