using System.IO;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    public class MachineSettingsStore : SettingsStore, IMachineSettingsStore
    {
        public MachineSettingsStore(string dataPath)
            : base(Path.Combine(dataPath, "MachineSettings.json"))
        {
        }
    }
}
