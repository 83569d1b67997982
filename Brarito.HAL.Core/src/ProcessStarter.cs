using System.Diagnostics;

namespace Brarito.HAL.Core
{
    /// <summary>
    /// Starts an external program with a fixed file name and arguments; Name is only a label for
    /// it.
    /// </summary>
    public class ProcessStarter
    {
        private readonly string m_fileName;
        private readonly string m_arguments;

        public ProcessStarter(string name, string fileName, string arguments)
        {
            Name = name;
            m_fileName = fileName;
            m_arguments = arguments;
        }

        public string Name { get; private set; }

        public void Run()
        {
            // Without the shell, the file name must be an executable; the process is started but
            // not awaited, and no handle to it is kept.
            Process.Start(new ProcessStartInfo(m_fileName, m_arguments) { UseShellExecute = false });
        }
    }
}
