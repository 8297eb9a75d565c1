/*
 * Captures the scheduler of the synchronization context current at construction, so it targets the
 * main thread only when created there.
 */
using System.Threading.Tasks;

namespace Services
{
    public class MainThreadService
    {
        public TaskScheduler Scheduler { get; }

        public MainThreadService()
        {
            Scheduler = TaskScheduler.FromCurrentSynchronizationContext();
        }
    }
}
