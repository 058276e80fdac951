/*
 * Names an input port. The constructor or the PortName setter stores the name, and the
 * parameterless constructor uses "Input".
 */
namespace LanleVio.AVSCLASS
{
    public class InputInfo : IPort
    {
        public string _PortName;
        public string PortName
        {
            get { return _PortName; }
            set{
                _PortName = value;
            }
        }

        public InputInfo(string portName)
        {
            this._PortName = portName;
        }

        public InputInfo()
            :this("Input")
        {
        }
    }

    /// <summary>
    /// Common contract for the names of input and output ports.
    /// </summary>
    public interface IPort
    {
        string PortName { get; set; }
    }
}
