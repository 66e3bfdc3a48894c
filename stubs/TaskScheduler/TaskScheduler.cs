// Stand-in for the Windows Task Scheduler service, which the TaskScheduler package
// (Microsoft.Win32.TaskScheduler) only drives and which is absent here. Only the members this project calls.
// Tasks are kept in tasks.json in the folder named by SYVILIN_STANDINS_DIR (default: <temp>/syvilin-standins).
// Run records the run (time, program, arguments) with the task and starts the task's program with its
// arguments, without waiting, as the service does; a program that can't be started is recorded, not thrown.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Microsoft.Win32.TaskScheduler
{
    public enum QuickTriggerType { Boot, Idle, Logon, TaskRegistration, Hourly, Daily, Weekly, Monthly }

    public enum TaskLogonType { None, Password, S4U, InteractiveToken, Group, ServiceAccount, InteractiveTokenOrPassword }

    public sealed class TaskService
    {
        public static TaskService Instance { get; } = new TaskService();

        public static string StoreFile => Path.Combine(
            Environment.GetEnvironmentVariable("SYVILIN_STANDINS_DIR") ?? Path.Combine(Path.GetTempPath(), "syvilin-standins"),
            "tasks.json");

        public TaskFolder RootFolder { get; } = new TaskFolder();

        /// <summary>
        /// The password is not stored or checked, whereas the real service registers the task under
        /// that account and refuses a wrong password.
        /// </summary>
        public Task AddTask(string path, QuickTriggerType trigger, string exePath, string arguments = null, string userId = null,
            string password = null, TaskLogonType logonType = TaskLogonType.InteractiveToken, string description = null)
        {
            var task = new Task
            {
                Name = path,
                Trigger = trigger,
                UserId = userId,
                LogonType = logonType,
                Definition = new TaskDefinition { Description = description }
            };
            task.Definition.Actions.Add(new ExecAction(exePath, arguments));
            Save(Load().Where(t => t.Name != path).Concat(new[] { task }).ToList());
            return task;
        }

        public Task FindTask(string name, bool searchAllFolders = true) => Load().FirstOrDefault(t => t.Name == name);

        internal static List<Task> Load() => File.Exists(StoreFile)
            ? JsonConvert.DeserializeObject<List<Task>>(File.ReadAllText(StoreFile)) ?? new List<Task>()
            : new List<Task>();

        internal static void Save(List<Task> tasks)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StoreFile));
            File.WriteAllText(StoreFile, JsonConvert.SerializeObject(tasks, Formatting.Indented));
        }
    }

    public sealed class TaskFolder
    {
        public void DeleteTask(string name, bool exceptionOnNotExists = true)
        {
            var tasks = TaskService.Load();
            if (tasks.RemoveAll(t => t.Name == name) == 0 && exceptionOnNotExists)
            {
                throw new FileNotFoundException("Task '" + name + "' does not exist.");
            }

            TaskService.Save(tasks);
        }
    }

    public sealed class Task
    {
        public string Name { get; set; }

        public QuickTriggerType Trigger { get; set; }

        public string UserId { get; set; }

        public TaskLogonType LogonType { get; set; }

        public TaskDefinition Definition { get; set; }

        public List<TaskRun> Runs { get; set; } = new List<TaskRun>();

        [JsonIgnore]
        public TaskFolder Folder => TaskService.Instance.RootFolder;

        /// <summary>
        /// The parameters are ignored here; the real Task.Run hands them to the service, which puts
        /// them in place of $(Arg0), $(Arg1)… in the action's arguments.
        /// </summary>
        public void Run(params string[] parameters)
        {
            foreach (var action in Definition.Actions.OfType<ExecAction>())
            {
                var run = new TaskRun { Time = DateTime.Now, Path = action.Path, Arguments = action.Arguments };
                try
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(action.Path, action.Arguments ?? "")
                    {
                        UseShellExecute = false,
                        WorkingDirectory = action.WorkingDirectory ?? Path.GetDirectoryName(action.Path)
                    })?.Dispose();
                    run.Started = true;
                }
                catch (Exception e)
                {
                    run.Error = e.Message;
                }

                Runs.Add(run);
            }

            RegisterChanges();
        }

        public void RegisterChanges()
        {
            var tasks = TaskService.Load();
            tasks.RemoveAll(t => t.Name == Name);
            tasks.Add(this);
            TaskService.Save(tasks);
        }
    }

    public sealed class TaskRun
    {
        public DateTime Time { get; set; }

        public string Path { get; set; }

        public string Arguments { get; set; }

        public bool Started { get; set; }

        public string Error { get; set; }
    }

    public sealed class TaskDefinition
    {
        public string Description { get; set; }

        public ActionCollection Actions { get; set; } = new ActionCollection();
    }

    [JsonObject]
    public sealed class ActionCollection : IEnumerable<Action>
    {
        public List<ExecAction> Items { get; set; } = new List<ExecAction>();

        public void Add(ExecAction action) => Items.Add(action);

        public IEnumerator<Action> GetEnumerator() => Items.Cast<Action>().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class Action
    {
    }

    public sealed class ExecAction : Action
    {
        public ExecAction(string path = null, string arguments = null, string workingDirectory = null)
        {
            Path = path;
            Arguments = arguments;
            WorkingDirectory = workingDirectory;
        }

        public string Path { get; set; }

        public string Arguments { get; set; }

        public string WorkingDirectory { get; set; }
    }
}
