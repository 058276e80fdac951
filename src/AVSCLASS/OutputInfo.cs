/*
 * Names an output port through the IPort contract, defaulting to "Output" when built without a
 * name.
 */
namespace LanleVio.AVSCLASS
{
    public class OutputInfo : IPort
    {
        public string _PortName;
        public string PortName
        {
            get { return _PortName; }
            set
            {
                _PortName = value;
            }
        }

        public OutputInfo(string portName)
        {
            this._PortName = portName;
        }

        public OutputInfo()
            : this("Output")
        {
        }
    }
}
