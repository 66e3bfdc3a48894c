/*
 * Wraps the Task Scheduler managed library to keep a single task, named after the updater file
 * without its extension, that runs an executable under the SYSTEM service account. Register and
 * Unregister look the task up by name first, so calling either one twice is harmless, while
 * RunTask fails when the task is missing. The parameterised RunTask writes its arguments into the
 * stored task definition, runs the task and then clears the arguments again.
 */
using System;
using System.IO;
using Microsoft.Win32.TaskScheduler;
using NLog;
using Syvilin.AutoUpdate.Schema;

namespace Syvilin.AutoUpdate
{
    public class Scheduler : IScheduler
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly string description;

        private readonly string name;

        private const string TaskDescription = "This task keeps your Syvilin applications up to date with the latest enhancements and security fixes";

        public Scheduler(string name, string description = TaskDescription)
        {
            // "Updater.exe" becomes the task name "Updater".
            this.name = Path.GetFileNameWithoutExtension(name);
            this.description = description;
        }

        public void Register(string taskPath, QuickTriggerType triggerType = QuickTriggerType.Hourly)
        {
            // An existing task is kept as it is, even if it points at another path, which is why
            // Installer.Update unregisters before registering.
            if (this.FindTask() == null)
            {
                try
                {
                    logger.Debug("Add task '" + this.name + "' to Windows Task Scheduler.");
                    // The task runs as the SYSTEM account with service-account logon, so no
                    // password is passed; the trigger defaults to hourly.
                    TaskService.Instance.AddTask(this.name, triggerType, taskPath, null, "NT AUTHORITY\\SYSTEM", null, TaskLogonType.ServiceAccount, this.description);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Failed to add task '" + this.name + "' to Windows Task Scheduler.");
                    throw;
                }
            }
        }

        public void Unregister()
        {
            var task = this.FindTask();
            if (task != null)
            {
                try
                {
                    logger.Debug("Remove task '" + this.name + "' from Windows Task Scheduler.");
                    // The delete goes through the task's own folder, since FindTask also searches
                    // subfolders.
                    task.Folder.DeleteTask(this.name, true);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Failed to remove task '" + this.name + "' to Windows Task Scheduler.");
                    throw;
                }
            }
        }

        public void RunTask()
        {
            logger.Debug("Try to run task: '" + name + "', without any parameters.");
            GetAndCheckTask().Run();
        }

        private global::Microsoft.Win32.TaskScheduler.Task FindTask()
        {
            return TaskService.Instance.FindTask(this.name, true);
        }

        public void RunTask(params string[] parameters)
        {
            var args = String.Join(" ", parameters);
            logger.Debug("Try to run task: '" + name + "', with parameters: '" + args + "'");
            var task = GetAndCheckTask();
            // The arguments are saved into the registered definition, so they are cleared after
            // Run to keep later scheduled runs from reusing them.
            SetArgumentsToAllActions(task, args);
            task.Run();
            SetArgumentsToAllActions(task, "");
        }

        private static void SetArgumentsToAllActions(global::Microsoft.Win32.TaskScheduler.Task task, string arguments)
        {
            foreach (Microsoft.Win32.TaskScheduler.Action action in task.Definition.Actions)
            {
                // Only exec actions carry arguments; other action types are left unchanged.
                if (action is Microsoft.Win32.TaskScheduler.ExecAction execAction)
                {
                    execAction.Arguments = arguments;
                }
            }

            // Without RegisterChanges the edited arguments would not reach the stored task.
            task.RegisterChanges();
        }

        private global::Microsoft.Win32.TaskScheduler.Task GetAndCheckTask()
        {
            var task = this.FindTask();
            if (task == null)
            {
                logger.Warn("Try to get task: '" + name + "', but it is not installed on this PC.");
                throw new InvalidOperationException("Task: '" + name + "' is not installed on this PC!");
            }

            return task;
        }
    }
}
