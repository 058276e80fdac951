/*
 * Holds one segment's acknowledgement state for CUDPWatcher1: mStatus marks the segment done and
 * ackNumber counts attempts. A count of three or more makes isUDPCommonError true.
 */
namespace LanleVio.AVSCLASS
{
    using System.Windows;
    using System.Windows.Threading;

   public class UDPStatus
    {
        public bool mStatus;
        public const int RepeatErrorTimes = 3;
        public int ackNumber;
        public UDPStatus()
        {
            mStatus = false;
            ackNumber = 0;
        }

        public void UDPStatusCopy(UDPStatus src)
        {
            if (src == null)
                return;
            this.mStatus = src.mStatus;
            this.ackNumber = src.ackNumber;
 
        }

        public void doAckCounter()
        {
            this.ackNumber++;
        }

        public void resetAckCounter()
        {
            this.ackNumber = 0;
        }
        bool isRepeatError()
        {
            return ackNumber >= RepeatErrorTimes;
        }
        public bool isUDPCommonError
        {
            get
            {
                return this.isRepeatError();
            }
        }

        public void resetUDP()
        {
            mStatus = false;
            ackNumber = 0;
        }

        /// <summary>
        /// Both marking a segment done and clearing it zero the counter, so a fresh error needs
        /// three more counts.
        /// </summary>
        public void setSignal(bool status)
        {
            mStatus = status;
            this.ackNumber = 0;
        }
    }
}
