using Syvilin.AutoUpdate;

namespace Update.Broker
{
    class Program
    {
        static void Main()
        {
            Scheduler scheduler = new Scheduler(
                 "Syvilin.Bat1.Update.exe",
                 "This task keeps your Fabrikam applications up to date with the latest enhancements and security fixes"
                );
            // Passes -f to the scheduled task run, which the launcher uses to force an immediate
            // update.
            scheduler.RunTask(new[] { "-f" });
        }
    }
}
