using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using CommLibrary;

namespace LanleVio.Tests
{
    /// <summary>
    /// What the program posts to a window or page by name, as (wph, wpl). The newest receiver of a
    /// name gets the messages, so Listen takes them from whoever registered that name before.
    /// </summary>
    internal static class Posts
    {
        public static BlockingCollection<int[]> Listen(string name)
        {
            BlockingCollection<int[]> got = new BlockingCollection<int[]>();
            new MessageReceiver(name).WndProc += (s, e) =>
            {
                COPYDATASTRUCT cds = Marshal.PtrToStructure<COPYDATASTRUCT>(e.lParam);
                got.Add(new[] { cds.preWph, cds.preWpl });
            };
            return got;
        }
    }
}
