using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace VAS3000.PagesLevelII
{
    /// <summary>
    /// 實作 Dispatcher.BeginInvoke 的功能，以執行緒的型態執行.
    /// 使用方式, 在畫面上 Call 
    /// Dispatcher_BeginInvoke.Make_Action(() => RefreshUI(m_dispatchQueue.Dequeue())); 就可以啟動新的執行緒去執行.
    /// </summary>
    public static class Dispatcher_BeginInvoke
    {
        //使用 Dispatcher.BeginInvoke (); 會等待 UI 顯示完整的畫面後才會執行,延遲的時間大概2-ˋˇ˘-ì秒左右,
        //使用新的執行緒的方式則可以大幅降低延遲的時間
        public static void Make_Action(Action ACT)
        {
            // The pool thread only posts the action to the UI dispatcher, so ACT itself still runs
            // on the UI thread.
            ThreadPool.QueueUserWorkItem(t =>
            {
                SynchronizationContext.SetSynchronizationContext(
                    new DispatcherSynchronizationContext(Application.Current.Dispatcher));
                SynchronizationContext.Current.Post(_ =>
                {
                    // A null action is skipped when the post runs instead of failing at the call.
                    if (ACT != null)
                        ACT(); // call the method that was passed in

                }, null);
            }
            );
        }
    }
}
