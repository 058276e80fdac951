using System;
using System.Collections.Generic;

namespace LanleVio.common.Messenger
{
    /// <summary>
    /// String-keyed notifications between pages. A key may have several handlers; Notify runs
    /// them all, in registration order, on the caller's thread.
    /// </summary>
    public class Messenger_Comm
    {
        private static readonly Dictionary<string, List<Delegate>> handlers = new Dictionary<string, List<Delegate>>();

        public static void Register(string key, Action action)
        {
            Add(key, action);
        }

        public static void Notify(string key)
        {
            foreach (Delegate d in Get(key))
            {
                if (d is Action a)
                {
                    a();
                }
            }
        }

        /// <summary>
        /// Runs the key's handlers as Notify(key) does; none of them takes arg.
        /// </summary>
        public static void Notify<T>(string key, T arg)
        {
            Notify(key);
        }

        private static void Add(string key, Delegate action)
        {
            lock (handlers)
            {
                if (!handlers.TryGetValue(key, out List<Delegate> list))
                {
                    list = new List<Delegate>();
                    handlers[key] = list;
                }
                list.Add(action);
            }
        }

        private static Delegate[] Get(string key)
        {
            lock (handlers)
            {
                return handlers.TryGetValue(key, out List<Delegate> list) ? list.ToArray() : new Delegate[0];
            }
        }
    }
}
