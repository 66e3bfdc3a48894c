using Microsoft.Win32.TaskScheduler;

namespace Syvilin.AutoUpdate.Schema
{
    public interface IScheduler
    {
        void Register(string taskPath, QuickTriggerType triggerType = QuickTriggerType.Hourly);

        void Unregister();

        void RunTask();

        void RunTask(params string[] parameters);
    }
}
