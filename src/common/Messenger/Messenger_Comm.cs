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

        public static void Register<T>(string key, Action<T> action)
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
        /// Runs the key's handlers that take a T with arg, and those that take nothing.
        /// </summary>
        public static void Notify<T>(string key, T arg)
        {
            foreach (Delegate d in Get(key))
            {
                if (d is Action<T> at)
                {
                    at(arg);
                }
                else if (d is Action a)
                {
                    a();
                }
            }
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
