using System;
using System.Collections.Generic;
using System.Threading;

namespace CommLibrary
{
    /// <summary>
    /// A named receiver of in-process messages, in place of a hidden window of that class name.
    /// MessageHelper.FindWindow finds the newest receiver registered under a name, and
    /// MessageHelper.SendMessage raises its WndProc synchronously on the thread that made it.
    /// </summary>
    public class MessageReceiver
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<string, List<MessageReceiver>> byName = new Dictionary<string, List<MessageReceiver>>();
        private static readonly Dictionary<IntPtr, MessageReceiver> byHandle = new Dictionary<IntPtr, MessageReceiver>();
        private static long lastHandle;

        private readonly SynchronizationContext context;
        private readonly int threadId;

        public event EventHandler<MessageEventArgs> WndProc;

        /// <summary>
        /// The receiver's handle, as FindWindow returns it.
        /// </summary>
        internal IntPtr Handle { get; }

        /// <summary>
        /// Registers the receiver under className. The title is not used.
        /// </summary>
        public MessageReceiver(string className, string title = null)
        {
            context = SynchronizationContext.Current;
            threadId = Environment.CurrentManagedThreadId;
            Handle = new IntPtr(Interlocked.Increment(ref lastHandle));
            lock (sync)
            {
                if (!byName.TryGetValue(className, out List<MessageReceiver> list))
                {
                    list = new List<MessageReceiver>();
                    byName[className] = list;
                }
                list.Add(this);
                byHandle[Handle] = this;
            }
        }

        internal static IntPtr Find(string className)
        {
            lock (sync)
            {
                if (className != null && byName.TryGetValue(className, out List<MessageReceiver> list) && list.Count > 0)
                {
                    return list[list.Count - 1].Handle;
                }
            }
            return IntPtr.Zero;
        }

        internal static MessageReceiver FromHandle(IntPtr hWnd)
        {
            lock (sync)
            {
                byHandle.TryGetValue(hWnd, out MessageReceiver receiver);
                return receiver;
            }
        }

        /// <summary>
        /// Raises WndProc and returns when the handler has finished: directly when called on the
        /// receiver's own thread or when it has no SynchronizationContext, else through that context.
        /// </summary>
        internal void Deliver(MessageEventArgs e)
        {
            if (context == null || threadId == Environment.CurrentManagedThreadId)
            {
                WndProc?.Invoke(this, e);
            }
            else
            {
                context.Send(_ => WndProc?.Invoke(this, e), null);
            }
        }
    }

    public class MessageEventArgs : EventArgs
    {
        public uint Message { get; }

        public IntPtr lParam { get; }

        public MessageEventArgs(uint message, IntPtr lParam)
        {
            Message = message;
            this.lParam = lParam;
        }
    }
}
