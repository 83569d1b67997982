using System.Text;

namespace Brarito.HAL.Core
{
    /// <summary>
    /// One opcode for a board: the command text is the opcode name followed by its arguments.
    /// A waitable command gives the board its timeout to finish, and running out of it is a
    /// timeout; any other command that gets no complete reply is a communication error.
    /// </summary>
    public class CoreCommand
    {
        private const int DefaultTimeout = 5000;

        private readonly bool m_wait;
        private readonly int? m_timeout;

        public CoreCommand(CommandType type, BraritoSerialPort port)
            : this(type, false, null, port, null)
        {
        }

        public CoreCommand(CommandType type, BraritoSerialPort port, object[] args)
            : this(type, false, null, port, args)
        {
        }

        public CoreCommand(CommandType type, bool wait, int? timeout, BraritoSerialPort port, object[] args)
        {
            m_wait = wait;
            m_timeout = timeout;
            Port = port;
            StringBuilder builder = new StringBuilder(type.ToString());
            if (args != null)
            {
                foreach (object arg in args)
                    builder.Append(' ').Append(arg);
            }
            Command = builder.ToString();
        }

        public string Command { get; private set; }

        public BraritoSerialPort Port { get; private set; }

        public CoreResponse Execute()
        {
            using (ChannelResponse channel = Port.WriteCommand(Command, m_timeout ?? DefaultTimeout))
            {
                CoreResponse response = new CoreResponse
                {
                    OpCodeResponse = Encoding.ASCII.GetString(channel.RawResponse).TrimEnd('\r', '\n', '\0'),
                    TimedOut = channel.TimedOut
                };
                if (!channel.CommOk && !(m_wait && channel.TimedOut))
                {
                    response.CommunicationError = true;
                    response.CommErrorDiagnostic = string.Format("{0}: {1}", Port.Name, channel.CommError);
                }
                return response;
            }
        }
    }
}
