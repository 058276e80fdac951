/*
 * Runs a nested dispatcher loop on the current thread until work already waiting in the queue has
 * been processed. This lets the interface update during long synchronous code.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.Windows.Threading;

namespace LanleVio.AVSCLASS
{
    /// <summary>Helpers for the Dispatcher class.</summary>
    public static class DispatcherHelper
    {
        /// <summary>Processes all UI messages currently in the message queue.</summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        public static void DoEvents()
        {
            DispatcherFrame _frame = new DispatcherFrame();
            // The callback is queued at Background priority, below input and rendering. It
            // therefore ends the nested loop only after that higher-priority work has run.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(delegate(object frame)
            {
                ((DispatcherFrame)frame).Continue = false;
                return null;
            }), _frame);
            try
            {
                Dispatcher.PushFrame(_frame);
            }
            catch (Exception)
            { }
        }
    }
}
