/*
 * Tracks which of segNum segments have been confirmed and raises onUDPWahterEventChange with appID
 * and devID on every tick of a DispatcherTimer. Each segment has a UDPStatus in m_status:
 * confirming a segment marks it done, doUDPStatusAck counts attempts, and gNeedProcesindex finds
 * the first segment still waiting. The timer is created stopped. startWatcher or runWahter starts
 * it, a confirmation stops or restarts it, and stopWatcher ends it.
 */
namespace LanleVio.AVSCLASS
{
    using System;
    using System.Windows;
    using System.Windows.Threading;
    using System.Threading;

    public class CUDPWatcher1
    {
        public int segNum;

        public UDPStatus[] m_status;

        public bool isError;

        public int appID;
        public int devID;
        public const int Index_Noneed = -1;

        public int LoopFlag = 0;
        /// 2000 ms；
        public int secInterval;

        public delegate void CUDPWatherEventChange(int appid, int devid);

        public event CUDPWatherEventChange onUDPWahterEventChange;

        /// <summary>
        /// Marks the segment done, which also zeroes its ack count, and stops the timer. An
        /// out-of-range index changes nothing. Unlike HitConfirm, this never restarts the timer.
        /// </summary>
        public void setProgress(int index)
        {
            if (index < 0 || index >= segNum)
                return;
            m_status[index].setSignal(true);
            m_WatcherTimer.Stop();
        }

        DispatcherTimer m_WatcherTimer = new DispatcherTimer();

        private void initTimer(int seconds = 2)
        {
            secInterval = seconds;
            if (m_WatcherTimer == null)
            {
                m_WatcherTimer = new DispatcherTimer();
            }
            m_WatcherTimer.Interval = new TimeSpan(0, 0, secInterval);
            // The handler is added here once, because initTimer is private and only the
            // constructors call it. Any further call would add a second handler.
            m_WatcherTimer.Tick += m_WatcherTimer_Tick;
            m_WatcherTimer.Stop();
        }

        private void factoryUDPStatus(int sgSize)
        {
            m_status = new UDPStatus[sgSize];
            for (int i = 0; i < sgSize; i++)
            {
                m_status[i] = new UDPStatus();
                m_status[i].resetUDP();
            }
        }

        /// <summary>
        /// Returns true once the segment's ack counter reaches UDPStatus.RepeatErrorTimes (3) with
        /// no setSignal or reset in between. An out-of-range index reports no error.
        /// </summary>
        public bool isUDPCommnError(int index)
        {
            if (index < 0 || index >= segNum)
                return false;
            return m_status[index].isUDPCommonError;
        }

        public bool kLock = false;

        /// <summary>
        /// Changes how many segments are watched and clears every status. Example: with segNum 4,
        /// num 2 keeps the 4-element array, resets all four entries and sets segNum to 2, while num
        /// 6 builds a new 6-element array. A zero or negative count is ignored.
        /// </summary>
        public void setWatchSegNum(int num)
        {
            if (num <= 0)
                return;
            lock (m_status)
            {
                if (num == segNum)
                {
                    resetUDPWatcher();
                    return;
                }

                if (num <= segNum)
                {
                    if (m_status != null)
                    {
                        for (int i = 0; i < m_status.Length; i++)
                        {
                            m_status[i].resetUDP();
                        }
                    }
                }
                else if (num > segNum)
                {
                    factoryUDPStatus(num);
                }
                resetUDPWatcher();
                this.segNum = num;
            }
        }

        private void clearStatus()
        {
            if (m_status == null)
                return;
            for (int i = 0; i < m_status.Length; i++)
            {
                m_status[i].resetUDP();
            }
        }

        /// <summary>
        /// Counts one more attempt. The bound here is the array length, not segNum, so after the
        /// count shrinks, a slot beyond segNum can still be counted.
        /// </summary>
        public void doUDPStatusAck(int index)
        {
            if (index < 0 || index >= m_status.Length)
            {
                return;
            }
            m_status[index].doAckCounter();
        }

        public void runWahter()
        {
            m_WatcherTimer.Stop();
            m_WatcherTimer.Start();
        }

        public CUDPWatcher1(int segnum, int interval)
        {
            segNum = segnum;
            factoryUDPStatus(segnum);
            isError = false;
            appID = devID = 0;
            initTimer(interval);
        }

        public CUDPWatcher1(int segnum)
        {
            this.segNum = segnum;
            factoryUDPStatus(segnum);
            isError = false;
            appID = devID = 0;
            initTimer(2);
        }

        public void startWatcher()
        {
            resetUDPWatcher();
            runWahter();
        }

        public void stopWatcher()
        {
            m_WatcherTimer.Stop();
            resetUDPWatcher();
        }

        void m_WatcherTimer_Tick(object sender, EventArgs e)
        {
            if (onUDPWahterEventChange != null)
            {
                onUDPWahterEventChange(this.appID, this.devID);
            }
        }

        /// <summary>
        /// Marks the segment done, blocks the calling thread for 10 ms, then restarts the timer
        /// with a fresh full interval. Confirming the last segment (segNum - 1) leaves the timer
        /// stopped. Example: with segNum 3, confirming 1 restarts the timer and confirming 2 does
        /// not.
        /// </summary>
        public void HitConfirm(int indexSeg)
        {
            if (indexSeg < 0 || indexSeg >= segNum)
                return;

            m_status[indexSeg].setSignal(true);
            this.m_WatcherTimer.Stop();
            Thread.Sleep(10);
            if (indexSeg < segNum - 1)
                m_WatcherTimer.Start();
        }

        /// <summary>
        /// Scans for the first segment whose mStatus is still false. Example: statuses [true,
        /// false, false] give 1. All true, or segNum 0, give Index_Noneed.
        /// </summary>
        public int gNeedProcesindex()
        {
            int segindex = Index_Noneed;

            for (int i = 0; i < segNum; i++)
            {
                if (m_status[i].mStatus == false)
                {
                    segindex = i;
                    break;
                }
            }
            return segindex;
        }

        public void resetUDPWatcher()
        {
            this.isError = false;
            clearStatus();
        }
    }
}
