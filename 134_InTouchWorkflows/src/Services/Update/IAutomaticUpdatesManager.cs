/*
 * Starts automatic updates synchronously and stops them asynchronously; registered as a singleton.
 */
using System.Threading.Tasks;

namespace InTouch.Workflows.Services.Update
{
    public interface IAutomaticUpdatesManager
    {
        void StartUpdates();
        Task StopUpdates();
    }
}
