/*
 * One instance, created at type load and reached only through getInstance, hands actions to
 * thread-pool tasks; both entry points go through Run, so an action's exception is logged there
 * and never reaches the task or the caller.
 */
using System;
using System.Threading.Tasks;

namespace LanleVio.Util
{
    /// <summary>
    /// Runs work off the UI thread, at once or after a delay. Errors are logged.
    /// </summary>
    public class TaskExecute
    {
        private static readonly TaskExecute instance = new TaskExecute();

        private TaskExecute()
        {
        }

        public static TaskExecute getInstance()
        {
            return instance;
        }

        public void Execute(Action action)
        {
            Task.Run(() => Run(action));
        }

        public void DelayExecute(int milliseconds, Action action)
        {
            // Returns at once; nothing can cancel the delayed run.
            Task.Delay(milliseconds).ContinueWith(t => Run(action));
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                ConsoleUtil.Log("TaskExecute error: " + e.Message);
            }
        }
    }
}
