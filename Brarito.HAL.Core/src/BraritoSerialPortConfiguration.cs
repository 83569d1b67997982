/*
 * Settings for one BraritoSerialPort: a fixed port name, a baud rate defaulting to 9600, an
 * optional reply-complete test where null accepts the first read, and a terminator appended to
 * each command, empty by default.
 */
namespace Brarito.HAL.Core
{
    public class BraritoSerialPortConfiguration
    {
        public BraritoSerialPortConfiguration(string portName)
        {
            PortName = portName;
        }

        public string PortName { get; private set; }

        public int Baud { get; set; } = 9600;

        public BraritoSerialPort.ResponseComplete Test { get; set; }

        public byte[] WriteTerminator { get; set; } = new byte[0];
    }
}
