/*
 * Drives a serial-attached terminal with a graphics display, several LEDs and an attention button
 * by sending CoreCommand requests through CoreController and treating a reply that ends in "OK" as
 * success. Reset clears the device and the in-memory state list, then rebuilds the list from the
 * state table file. UpdateDeviceImages writes every image file to EEPROM and rewrites that table
 * so each file maps to an index. CreateState and DisplayState look up named states, copy a state's
 * EEPROM page into display memory and apply its LED settings. The state list and graphics address
 * counter are shared, and CreateState, DisplayState and Reset lock the instance while they use
 * them.
 */
namespace Brarito.HAL.Controller.Framework
{
    using Brarito.HAL.Core;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// One device object owns one serial port, built in the constructor from the configured port
    /// name, and every command goes through that port.
    /// </summary>
    public sealed class QuickReturnDevice
    {
        /// <summary>
        /// Next display-memory address that CreateState gives a new image. It starts at 0, goes
        /// back to 0 on Reset, and grows by PageSize only when an image actually wrote bytes.
        /// </summary>
        private int m_currentGraphicsAddress;
        private string m_imagesDirectory;
        private string m_stateTable;
        private string m_version;
        private string m_grfPath;
        /// <summary>
        /// Display-memory address that DisplayState and ShowStates load EEPROM pages into; Reset
        /// also makes it the start graphics page pointer.
        /// </summary>
        private string m_preferredDisplayAddress = "0800";
        private Dictionary<string, object> m_configAttributes = new Dictionary<string, object>();
        /// <summary>
        /// Named states, each holding an address and LED settings. Reset, ReadStateTable and
        /// CreateState fill or change it, and DisplayState and ShowStates read it.
        /// </summary>
        private readonly List<QuickReturnState> States = new List<QuickReturnState>();
        private const int SideTerminalPixelWidth = 240;
        private const int SideTerminalPixelHeight = 0x80;
        private const int ChamferTerminalPixelWidth = 0x80;
        private const int ChamferTerminalPixelHeight = 0x80;
        private const int StartGraphicsAddress = 0;
        private const int ChamferPageSize = 0x800;
        private const int ChamferMaxPages = 0x10;
        private const string ChamferGraphicsSize = "10";
        private const string ChamferMemorySize = "1FFF";
        private const string DefaultPort = "COM4";
        private const string PortTag = "Port";
        private const string DeviceNameTag = "QRTerminal";

        /// <summary>
        /// Private, so callers get an object either through Instance or through
        /// MakeExternalInstance; either way the port is built here.
        /// </summary>
        private QuickReturnDevice()
        {
            this.ConfigurePort();
        }

        /// <summary>
        /// Asks the device for the attention button status. It returns true only when the reply,
        /// after leading white space is removed, begins with "02". commError tells the caller apart
        /// from a plain false when the device gave no usable reply.
        /// </summary>
        public bool CheckAttButton(out bool commError)
        {
            commError = false;
            CoreResponse response = CoreController.ExecuteCoreCommand(new CoreCommand(CommandType.ReadQRButton, this.Port));
            LogHelper.Instance.Log(string.Format("QR status returned {0}", response != null ? response.OpCodeResponse : "COMMUNICATION ERROR"), LogEntryType.Debug);
            // A missing response or the CommunicationError flag on the response means the device
            // did not answer.
            if (response == null || response.CommunicationError)
            {
                LogHelper.Instance.Log("CheckAttButton: there was a timeout or communication error with the device.", LogEntryType.Error);
                commError = true;
                return false;
            }
            // TrimStart with an empty array removes leading white space, so a reply such as "
            // 02..." still matches.
            string opCodeResponse = response.OpCodeResponse.TrimStart(new char[0]);
            return opCodeResponse.StartsWith("02");
        }

        public bool ClearAttentionButtonStatus()
        {
            return this.ExecuteQRCommand(CommandType.ClearQRButtonStatus);
        }

        /// <summary>
        /// Returns false without sending anything when no port was configured. Otherwise it reports
        /// the port's own close result.
        /// </summary>
        public bool ClosePort()
        {
            if (this.Port == null)
            {
                return false;
            }
            LogHelper.Instance.Log(string.Format("QR Poller: shutting down port {0}", this.Port.Name), LogEntryType.Info);
            return this.Port.ClosePort();
        }

        /// <summary>
        /// Leaves Port null, so IsConfigured is false, when the configured name is empty or does
        /// not begin with "COM" in any letter case. Otherwise it builds a port whose completion
        /// test is ResponseValid.
        /// </summary>
        private void ConfigurePort()
        {
            string quickReturnComPort = ControllerConfiguration.Instance.QuickReturnComPort;
            if (string.IsNullOrEmpty(ControllerConfiguration.Instance.QuickReturnComPort) || !quickReturnComPort.StartsWith("COM", StringComparison.CurrentCultureIgnoreCase))
            {
                this.Port = null;
            }
            else
            {
                BraritoSerialPortConfiguration cfg = new BraritoSerialPortConfiguration(ControllerConfiguration.Instance.QuickReturnComPort);
                // The port uses ResponseValid to decide that a reply is complete.
                cfg.Test = new BraritoSerialPort.ResponseComplete(this.ResponseValid);
                this.Port = new BraritoSerialPort(cfg);
            }
        }

        /// <summary>
        /// Disposes and drops the current port before building a new one from the current
        /// configuration, so two port objects never exist at once.
        /// </summary>
        public void ConfigurationChange()
        {
            if (this.Port != null)
            {
                this.Port.Dispose();
                this.Port = null;
            }
            this.ConfigurePort();
        }

        /// <summary>
        /// Formats a short as uppercase hex and pads values below 16 with one leading zero. For
        /// example 10 gives "0A" and 255 stays "FF".
        /// </summary>
        public static string ConvertShortToHex(short number)
        {
            string hex = number.ToString("X");
            if (number < 0x10)
            {
                hex = string.Format("0{0}", hex);
            }
            return hex;
        }

        /// <summary>
        /// Adds a named state, matching names without regard to case. A file name loads an image at
        /// the current graphics address; without one the state has no address. ledStates uses the
        /// ParseLedStates format. The state is added even when the image writes no bytes.
        /// </summary>
        public bool CreateState(string name, string file, string ledStates)
        {
            lock (this)
            {
                // If the name already exists, no device command is sent and only the LED settings
                // may change. Unparseable LED text keeps the old settings.
                QuickReturnState state = this.States.Find(each => string.Compare(name.ToUpper(), each.Name, true) == 0);
                if (state != null)
                {
                    List<LedState> existingLedStates = this.ParseLedStates(ledStates);
                    if (existingLedStates.Count > 0)
                    {
                        state.LedStates.Clear();
                        state.LedStates.AddRange(existingLedStates);
                    }
                    LogHelper.Instance.Log(string.Format("State {0} already defined; returning.", name), LogEntryType.Debug);
                    return true;
                }
                // These mode commands are sent before the write pointer is set, and a failure here
                // stops before anything is added to the list.
                if (!this.ExecuteQRCommand(CommandType.SetGraphicsColumns, this.GraphicsWidth))
                {
                    LogHelper.Instance.Log("CreateState: unable to set graphics columns to " + this.GraphicsWidth, LogEntryType.Error);
                    return false;
                }
                if (!this.ExecuteQRCommand(CommandType.SetGraphicsOnlyDisplayMode))
                {
                    LogHelper.Instance.Log("CreateState: unable to set graphics only mode.", LogEntryType.Error);
                    return false;
                }
                // Formats the address as four hex digits; for example 0x800 becomes "0800".
                string address = this.ConvertIntToHexString(this.m_currentGraphicsAddress);
                state = new QuickReturnState();
                state.Name = name.ToUpper();
                // A null address makes LoadData skip the write-pointer command.
                state.GraphicsAddress = string.IsNullOrEmpty(file) ? null : address;
                string[] data = null;
                if (!string.IsNullOrEmpty(file))
                {
                    data = this.ReadFile(file);
                }
                List<LedState> newLedStates = this.ParseLedStates(ledStates);
                if (newLedStates.Count > 0)
                {
                    state.LedStates.Clear();
                    state.LedStates.AddRange(newLedStates);
                }
                // The counter moves on by one page (0x800) only when bytes were written, so a
                // state with no file, or a failed write, does not use up a page.
                if (this.LoadData(data, state.GraphicsAddress, GraphicWriteTarget.Display) > 0)
                {
                    this.m_currentGraphicsAddress += this.PageSize;
                }
                this.States.Add(state);
                LogHelper.Instance.Log(string.Format("Created state {0}, graphics addr = {1}", state.Name, state.GraphicsAddress), LogEntryType.Info);
                return true;
            }
        }

        /// <summary>
        /// Shows a named state by copying one PageSize block from the state's EEPROM address into
        /// display memory at m_preferredDisplayAddress. It then sets each LED in the state's list.
        /// It returns false at the first failed command, which can leave the LEDs partly updated.
        /// </summary>
        public bool DisplayState(string name)
        {
            lock (this)
            {
                QuickReturnState state = this.States.Find(each => string.Compare(name.ToUpper(), each.Name, true) == 0);
                if (state == null)
                {
                    LogHelper.Instance.Log(string.Format("Unable to find state {0}; bailing.", name.ToUpper()), LogEntryType.Error);
                    return false;
                }
                if (!this.ExecuteQRCommand(CommandType.SetMemoryWritePointer, this.m_preferredDisplayAddress))
                {
                    LogHelper.Instance.Log(string.Format("State {0}: unable to set graphics page pointer to {1}", state.Name, this.m_preferredDisplayAddress), LogEntryType.Error);
                    return false;
                }
                if (!this.ExecuteQRCommand(CommandType.SetEEPROMPointer, state.GraphicsAddress))
                {
                    LogHelper.Instance.Log(string.Format("State {0}: unable to set EEPROM pointer to {1}", state.Name, state.GraphicsAddress), LogEntryType.Error);
                    return false;
                }
                // PageSize 0x800 formats as "0800", so one full page is read.
                string readSize = this.ConvertIntToHexString(this.PageSize);
                if (!this.ExecuteQRCommand(CommandType.SetEEPROMReadSize, readSize))
                {
                    LogHelper.Instance.Log(string.Format("State {0}: unable to set EEPROM read size {1}", state.Name, readSize), LogEntryType.Error);
                    return false;
                }
                if (!this.ExecuteQRCommand(CommandType.LoadFromEEPROMToDisplayMemory))
                {
                    LogHelper.Instance.Log(string.Format("State {0}: unable to load graphics from EEPROM", state.Name), LogEntryType.Error);
                    return false;
                }
                // On and Blink light the LED, and Blink selects the blinking command. Any other
                // mode, including Unknown, turns the LED off. LEDs missing from a parsed list get
                // no command at all.
                foreach (LedState ledState in state.LedStates)
                {
                    if (ledState.Mode == Mode.On || ledState.Mode == Mode.Blink)
                    {
                        if (!this.TurnOnLED(ledState.Led, ledState.Mode == Mode.Blink))
                        {
                            return false;
                        }
                    }
                    else if (!this.TurnOffLED(ledState.Led))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Logs every state through Dump. It takes no lock.
        /// </summary>
        public void DumpStateTable()
        {
            if (this.States != null)
            {
                foreach (QuickReturnState state in this.States)
                {
                    state.Dump();
                }
            }
        }

        /// <summary>
        /// Sends a command whose single argument is the given string, such as an address or size in
        /// hex.
        /// </summary>
        private bool ExecuteQRCommand(CommandType type, string format)
        {
            return this.ExecuteCommand(new CoreCommand(type, this.Port, new object[] { format }));
        }

        private bool ExecuteQRCommand(CommandType type)
        {
            return this.ExecuteCommand(new CoreCommand(type, this.Port));
        }

        /// <summary>
        /// Every device command funnels through here. No reply or a communication error counts as
        /// failure, and so does a reply that does not end in "OK" after trimming. The reply text is
        /// logged only when debug logging is on.
        /// </summary>
        private bool ExecuteCommand(CoreCommand command)
        {
            CoreResponse response = CoreController.ExecuteCoreCommand(command);
            if (LogHelper.Instance.IsLevelEnabled(LogEntryType.Debug))
            {
                LogHelper.Instance.Log(string.Format("The command {0} returned {1}", command.Command, (response == null) ? "ERROR" : response.OpCodeResponse), LogEntryType.Debug);
            }
            if (response == null || response.CommunicationError)
            {
                LogHelper.Instance.Log("QuickReturn: communication problem.", LogEntryType.Info);
                return false;
            }
            string resp = response.OpCodeResponse.Trim();
            bool valid = resp.EndsWith("OK");
            if (!valid)
            {
                LogHelper.Instance.Log(string.Format("QR: command {0} failed", command.Command), LogEntryType.Error);
            }
            return valid;
        }

        /// <summary>
        /// Formats as at least four uppercase hex digits: 0 gives "0000", 6144 gives "1800", and
        /// values above 0xFFFF give more digits.
        /// </summary>
        private string ConvertIntToHexString(int i)
        {
            return string.Format("{0:x4}", i).ToUpper();
        }

        /// <summary>
        /// Builds a separate device with its own port and empty state list, apart from the instance
        /// returned by Instance.
        /// </summary>
        public static QuickReturnDevice MakeExternalInstance()
        {
            return new QuickReturnDevice();
        }

        public object GetOption(string optionName)
        {
            return null;
        }

        /// <summary>
        /// Completion test for serial replies: the raw bytes read as ASCII must contain "OK" or
        /// "EER" somewhere. Empty data is never complete.
        /// </summary>
        private bool ResponseValid(ChannelResponse response)
        {
            string responseString = Encoding.ASCII.GetString(response.RawResponse);
            if (string.IsNullOrEmpty(responseString))
            {
                return false;
            }
            if (responseString.IndexOf("OK") == -1 && responseString.IndexOf("EER") == -1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds one state per "key=index" line; the address is index times PageSize. For example
        /// "logo.grf=3" gives 3 * 0x800 = 0x1800, stored as "1800". The key is passed through
        /// RemoveString with ".grf" and then uppercased. It appends to States without clearing it,
        /// and Reset clears it first.
        /// </summary>
        private bool ReadStateTable(string fileName)
        {
            if (!File.Exists(fileName))
            {
                LogHelper.Instance.Log(string.Format("Unable to locate state table {0}", fileName), LogEntryType.Error);
                return false;
            }
            using (StreamReader reader = new StreamReader(fileName))
            {
                string each;
                while ((each = reader.ReadLine()) != null)
                {
                    string[] split = each.Split(new char[] { '=' });
                    // Lines that do not split into exactly two parts, such as blank lines or
                    // "a=b=c", are skipped without a log entry. An index that is not a number is
                    // logged and skipped.
                    if (split.Length == 2)
                    {
                        string name = split[0].RemoveString(".grf");
                        int addr = 0;
                        if (!int.TryParse(split[1], out addr))
                        {
                            LogHelper.Instance.Log(string.Format("Unable to parse state table entry {0}", each), LogEntryType.Error);
                        }
                        else
                        {
                            QuickReturnState newState = new QuickReturnState();
                            newState.Name = name.ToUpper();
                            newState.GraphicsAddress = this.ConvertIntToHexString(addr * this.PageSize);
                            this.States.Add(newState);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the full start-up sequence under the lock. It clears the state list and address
        /// counter, waits two seconds, and sets the text and graphics columns. It then turns off
        /// the four LEDs, sets the page pointers and display mode, reads the version and reloads
        /// the state table, and finally clears display memory. Any failed checked step returns
        /// false and leaves the device partly set up.
        /// </summary>
        public bool Reset()
        {
            lock (this)
            {
                this.States.Clear();
                this.m_currentGraphicsAddress = 0;
                LogHelper.Instance.Log(">> QuickReturnDevice.Reset()", LogEntryType.Debug);
                // Pauses for two seconds before the first command; the thread and the lock are
                // held for that time.
                Thread.Sleep(2000);
                if (!this.ExecuteQRCommand(CommandType.SetTextColumns, "1E"))
                {
                    LogHelper.Instance.Log("Unable to set text columns.", LogEntryType.Error);
                    return false;
                }
                if (!this.ExecuteQRCommand(CommandType.SetGraphicsColumns, this.GraphicsWidth))
                {
                    LogHelper.Instance.Log(string.Format("Unable to set graphics columns to {0}", this.GraphicsWidth), LogEntryType.Error);
                    return false;
                }
                if (!this.ExecuteQRCommand(CommandType.TurnOffGreenArrowLed))
                {
                    LogHelper.Instance.Log("Unable to turn off green arrow LED.", LogEntryType.Error);
                    return false;
                }
                if (!this.ExecuteQRCommand(CommandType.TurnOffGreenButtonLed))
                {
                    LogHelper.Instance.Log("Unable to turn off green button LED.", LogEntryType.Error);
                    return false;
                }
                if (!this.ExecuteQRCommand(CommandType.TurnOffRedArrowLed))
                {
                    LogHelper.Instance.Log("Unable to turn off red arrow LED.", LogEntryType.Error);
                    return false;
                }
                if (!this.ExecuteQRCommand(CommandType.TurnOffRedButtonLed))
                {
                    LogHelper.Instance.Log("Unable to turn off red button LED.", LogEntryType.Error);
                    return false;
                }
                // The backlight result is not checked, so a failure here does not stop the reset.
                this.ExecuteQRCommand(CommandType.TurnOnBackLight);
                if (!this.ExecuteQRCommand(CommandType.SetStartTextPagePointer, "0000"))
                {
                    LogHelper.Instance.Log("Unable to set text page pointer.", LogEntryType.Error);
                    return false;
                }
                if (!this.ExecuteQRCommand(CommandType.SetStartGraphicsPagePointer, this.m_preferredDisplayAddress))
                {
                    LogHelper.Instance.Log("Unable to set text page pointer.", LogEntryType.Error);
                    return false;
                }
                if (!this.ExecuteQRCommand(CommandType.SetMemoryWritePointer, this.ConvertIntToHexString(this.m_currentGraphicsAddress)))
                {
                    LogHelper.Instance.Log(string.Format("Unable to set memory pointer to {0}", this.m_currentGraphicsAddress), LogEntryType.Error);
                    return false;
                }
                if (!this.ExecuteQRCommand(CommandType.DisplaySettingOR))
                {
                    LogHelper.Instance.Log("Unable to set display setting to OR.", LogEntryType.Error);
                    return false;
                }
                if (!this.ExecuteQRCommand(CommandType.SetGraphicsOnlyDisplayMode))
                {
                    LogHelper.Instance.Log("Unable to set text only mode.", LogEntryType.Error);
                    return false;
                }
                if (!this.ExecuteQRCommand(CommandType.SetMemoryWritePointer, "0000"))
                {
                    LogHelper.Instance.Log("Unable to set write pointer to 0000.", LogEntryType.Error);
                    return false;
                }
                // Reading Version here fills the cached value on the first call. Later resets
                // reuse it.
                string version = this.Version;
                if (!this.ReadStateTable(this.StateFile))
                {
                    LogHelper.Instance.Log(string.Format("Unable to read state file {0}", this.StateFile), LogEntryType.Info);
                    return false;
                }
                // These last two results are ignored. The clear uses the ChamferMemorySize
                // argument "1FFF" starting from write pointer 0000.
                this.ExecuteQRCommand(CommandType.SetMemoryWritePointer, "0000");
                this.ExecuteQRCommand(CommandType.ClearDisplayMemory, ChamferMemorySize);
                LogHelper.Instance.Log(string.Format("<< QuickReturnDevice.Reset() ({0})", version), LogEntryType.Debug);
                return true;
            }
        }

        /// <summary>
        /// Writes every image file from the images folder to EEPROM in sorted name order. It
        /// rewrites the state table with one "file=index" line per file, numbered from 0, in the
        /// format ReadStateTable reads. It returns the number of files and closes the port when
        /// done.
        /// </summary>
        public int UpdateDeviceImages()
        {
            this.ExecuteQRCommand(CommandType.SetMemoryWritePointer, "0000");
            this.ExecuteQRCommand(CommandType.SetEEPROMPointer, "0000");
            this.ExecuteQRCommand(CommandType.SetEEPROMReadSize, "0010");
            // Sorting fixes the order of the files, so each one's index in the table matches its
            // position in the EEPROM write sequence.
            string[] files = Directory.GetFiles(this.ImagesDirectory, "*.grf");
            Array.Sort(files);
            int count = 0;
            string backupFile = this.StateFile + ".bak";
            bool backedUp = false;
            try
            {
                // File.Move throws if the state file is missing or the backup already exists. That
                // is only logged, and the table is rewritten either way.
                File.Move(this.StateFile, backupFile);
                backedUp = true;
            }
            catch (Exception e)
            {
                LogHelper.Instance.Log("Unable to back up state file.", e);
            }
            using (StreamWriter writer = new StreamWriter(this.StateFile))
            {
                foreach (string file in files)
                {
                    string[] data = this.ReadStringFile(file);
                    // An empty address sends no write-pointer command between files, so writing
                    // continues from the pointer set at the top. A file gets its table line even
                    // if its writes fail.
                    this.LoadData(data, string.Empty, GraphicWriteTarget.EEPROM);
                    string fileName = Path.GetFileName(file);
                    writer.WriteLine(string.Format("{0}={1}", fileName, count++));
                }
            }
            // The backup is deleted only when this call created it.
            if (backedUp)
            {
                try
                {
                    File.Delete(backupFile);
                }
                catch (Exception e)
                {
                    LogHelper.Instance.Log("Unable to delete backup defs file.", e);
                }
            }
            string portStatus = "UNKNOWN";
            if (this.Port != null)
            {
                this.Port.ClosePort();
                // IsOpen is read inside try so that an exception there only leaves the status as
                // "UNKNOWN".
                try
                {
                    portStatus = this.Port.IsOpen ? "open" : "closed";
                }
                catch
                {
                    portStatus = "UNKNOWN";
                }
            }
            LogHelper.Instance.Log(string.Format("Update EEPROM complete - port status is {0}.", portStatus), LogEntryType.Info);
            return count;
        }

        /// <summary>
        /// Sets the write pointer when an address is given and returns 0 if that fails. It then
        /// sends each line as a graphics write to display memory or to EEPROM. Null data writes
        /// nothing and returns 0. A failed line is logged and skipped, and the rest are still sent.
        /// </summary>
        public int LoadData(string[] data, string address, GraphicWriteTarget target)
        {
            bool success = false;
            if (!string.IsNullOrEmpty(address))
            {
                success = this.ExecuteQRCommand(CommandType.SetMemoryWritePointer, address);
                if (!success)
                {
                    LogHelper.Instance.Log(string.Format("Failed to read data into address {0}", address), LogEntryType.Error);
                    return 0;
                }
                LogHelper.Instance.Log(string.Format("ReadDataIntoAddress: Set write pointer to {0}", address), LogEntryType.Info);
            }
            int bytesWritten = 0;
            foreach (string line in data ?? new string[0])
            {
                if (target == GraphicWriteTarget.Display)
                {
                    success = this.ExecuteQRCommand(CommandType.WriteGraphicData, line);
                }
                else if (target == GraphicWriteTarget.EEPROM)
                {
                    success = this.ExecuteQRCommand(CommandType.WriteGraphicDataToEEPROM, line);
                }
                if (!success)
                {
                    LogHelper.Instance.Log("Unable to write data.", LogEntryType.Error);
                }
                else
                {
                    // Counts two characters as one byte, so a 32-character line adds 16 to the
                    // total.
                    bytesWritten += line.Length / 2;
                }
            }
            LogHelper.Instance.Log("Read data into address.", LogEntryType.Debug);
            return bytesWritten;
        }

        /// <summary>
        /// Moves the write pointer to 0000, ignoring that result, and returns only whether the
        /// clear of MemorySize succeeded.
        /// </summary>
        private bool ClearAllDisplayMemory()
        {
            this.ExecuteQRCommand(CommandType.SetMemoryWritePointer, "0000");
            return this.ExecuteQRCommand(CommandType.ClearDisplayMemory, this.MemorySize);
        }

        /// <summary>
        /// Loads each state's EEPROM page into the same display address in turn, with a pause of
        /// waitTime milliseconds after each, so the states show one after another. Every command
        /// result is ignored and no lock is taken.
        /// </summary>
        public void ShowStates(int waitTime)
        {
            this.ExecuteQRCommand(CommandType.SetGraphicsOnlyDisplayMode);
            this.ExecuteQRCommand(CommandType.SetStartGraphicsPagePointer, this.m_preferredDisplayAddress);
            this.ExecuteQRCommand(CommandType.SetMemoryWritePointer, this.m_preferredDisplayAddress);
            foreach (QuickReturnState state in this.States)
            {
                this.ExecuteQRCommand(CommandType.SetMemoryWritePointer, this.m_preferredDisplayAddress);
                this.ExecuteQRCommand(CommandType.SetEEPROMPointer, state.GraphicsAddress);
                this.ExecuteQRCommand(CommandType.SetEEPROMReadSize, this.ConvertIntToHexString(this.PageSize));
                this.ExecuteQRCommand(CommandType.LoadFromEEPROMToDisplayMemory);
                Thread.Sleep(waitTime);
            }
        }

        private bool SetGraphicWidth(string width)
        {
            LogHelper.Instance.Log(string.Format("Setting width to {0}", width), LogEntryType.Info);
            return this.ExecuteQRCommand(CommandType.SetGraphicsColumns, width);
        }

        /// <summary>
        /// Maps an LED to its off command, with the backlight for Background. Unknown, or any value
        /// outside the listed cases, is logged and returns false without sending anything.
        /// </summary>
        public bool TurnOffLED(LED led)
        {
            CommandType command = CommandType.TurnOffGreenButtonLed;
            switch (led)
            {
                case LED.GreenButton:
                    command = CommandType.TurnOffGreenButtonLed;
                    break;

                case LED.RedButton:
                    command = CommandType.TurnOffRedButtonLed;
                    break;

                case LED.GreenArrow:
                    command = CommandType.TurnOffGreenArrowLed;
                    break;

                case LED.RedArrow:
                    command = CommandType.TurnOffRedArrowLed;
                    break;

                case LED.Background:
                    command = CommandType.TurnOffBackLight;
                    break;

                default:
                    LogHelper.Instance.Log(string.Format("Invalid option for LED: {0}", led), LogEntryType.Error);
                    return false;
            }
            return this.ExecuteQRCommand(command);
        }

        /// <summary>
        /// Picks the steady or blinking on-command for the LED. Unknown, or any value outside the
        /// listed cases, returns false without sending anything.
        /// </summary>
        public bool TurnOnLED(LED led, bool blink)
        {
            CommandType command = CommandType.TurnOnGreenButtonLed;
            switch (led)
            {
                case LED.GreenButton:
                    command = !blink ? CommandType.TurnOnGreenButtonLed : CommandType.TurnOnBlinkingGreenButtonLed;
                    break;

                case LED.RedButton:
                    command = !blink ? CommandType.TurnOnRedButtonLed : CommandType.TurnOnBlinkingRedButtonLed;
                    break;

                case LED.GreenArrow:
                    command = !blink ? CommandType.TurnOnGreenArrowLed : CommandType.TurnOnBlinkingGreenArrowLed;
                    break;

                case LED.RedArrow:
                    command = !blink ? CommandType.TurnOnRedArrowLed : CommandType.TurnOnBlinkingRedArrowLed;
                    break;

                case LED.Background:
                    command = !blink ? CommandType.TurnOnBackLight : CommandType.TurnOnBlinkingBackLight;
                    break;

                default:
                    LogHelper.Instance.Log(string.Format("Invalid option for LED: {0}", led), LogEntryType.Error);
                    return false;
            }
            return this.ExecuteQRCommand(command);
        }

        /// <summary>
        /// Parses text such as "led=GreenButton,mode=Blink;led=RedArrow,On=..." in ';'-separated
        /// entries. Each entry needs a first part beginning with "led" and a second beginning with
        /// "mode", in any case, and both must contain "=". For example "led=RedArrow,mode=On" gives
        /// RedArrow/On. Entries that do not match are dropped, and the text between the first and
        /// second '=' is what gets parsed.
        /// </summary>
        private List<LedState> ParseLedStates(string states)
        {
            List<LedState> result = new List<LedState>();
            string[] entries = states.Split(new char[] { ';' });
            foreach (string entry in entries)
            {
                string[] parts = entry.Split(new char[] { ',' });
                if (parts.Length > 1 && parts[0].StartsWith("led", StringComparison.CurrentCultureIgnoreCase) && parts[1].StartsWith("mode", StringComparison.CurrentCultureIgnoreCase) && parts[0].Contains("=") && parts[1].Contains("="))
                {
                    string ledName = parts[0].Split(new char[] { '=' })[1];
                    LED led = Enum<LED>.Parse(ledName, LED.Background);
                    string modeName = parts[1].Split(new char[] { '=' })[1];
                    Mode mode = Enum<Mode>.Parse(modeName, Mode.Unknown);
                    result.Add(new LedState { Led = led, Mode = mode });
                }
            }
            return result;
        }

        public string[] ReadFile(string fileName)
        {
            return this.ReadStringFile(fileName);
        }

        /// <summary>
        /// Reads a file from GraphicsPath line by line and trims each line. Blank lines stay in the
        /// array as empty strings. A null or empty name returns an empty array without touching the
        /// disk.
        /// </summary>
        private string[] ReadStringFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return new string[0];
            }
            // Path.Combine returns the second path unchanged when it is rooted, so the full paths
            // from Directory.GetFiles in UpdateDeviceImages are used as given.
            string filePath = Path.Combine(this.GraphicsPath, fileName);
            List<string> strings = new List<string>();
            using (StreamReader file = new StreamReader(filePath))
            {
                string line = "";
                while (line != null)
                {
                    line = file.ReadLine();
                    if (line != null)
                    {
                        strings.Add(line.Trim());
                    }
                }
            }
            return strings.ToArray();
        }

        public static QuickReturnDevice Instance
        {
            get
            {
                return Singleton<QuickReturnDevice>.Instance;
            }
        }

        /// <summary>
        /// Size of one graphics page (0x800). It is used both as the step between display addresses
        /// in CreateState and as the multiplier for table indices in ReadStateTable.
        /// </summary>
        private int PageSize
        {
            get
            {
                return ChamferPageSize;
            }
        }

        private string MemorySize
        {
            get
            {
                return ChamferMemorySize;
            }
        }

        private string GraphicsWidth
        {
            get
            {
                return ChamferGraphicsSize;
            }
        }

        private int MaxPages
        {
            get
            {
                return ChamferMaxPages;
            }
        }

        internal BraritoSerialPort Port { get; private set; }

        /// <summary>
        /// Asks the device once and caches the reply with leading white space removed. On a
        /// communication error the cached text becomes "COMMUNICATION ERROR", and that text is then
        /// returned on every later call.
        /// </summary>
        public string Version
        {
            get
            {
                if (string.IsNullOrEmpty(this.m_version))
                {
                    CoreResponse response = CoreController.ExecuteCoreCommand(new CoreCommand(CommandType.SideTerminalVersion, this.Port));
                    this.m_version = !response.CommunicationError ? response.OpCodeResponse.TrimStart(new char[0]) : (this.m_version = "COMMUNICATION ERROR");
                }
                return this.m_version;
            }
        }

        public int BaudRate
        {
            get
            {
                return 0x1c200;
            }
        }

        public bool IsConfigured
        {
            get
            {
                return (this.Port != null);
            }
        }

        /// <summary>
        /// Computed on first use and cached. It points to the same folder as GraphicsPath.
        /// </summary>
        private string ImagesDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(this.m_imagesDirectory))
                {
                    this.m_imagesDirectory = Path.Combine(RuntimeService.Instance.AssemblyDirectory, "qr-chamfer");
                }
                return this.m_imagesDirectory;
            }
        }

        /// <summary>
        /// State table path, next to the assembly, computed on first use and cached.
        /// </summary>
        private string StateFile
        {
            get
            {
                if (string.IsNullOrEmpty(this.m_stateTable))
                {
                    this.m_stateTable = Path.Combine(RuntimeService.Instance.AssemblyDirectory, "qr.state");
                }
                return this.m_stateTable;
            }
        }

        private string GraphicsPath
        {
            get
            {
                if (string.IsNullOrEmpty(this.m_grfPath))
                {
                    this.m_grfPath = Path.Combine(RuntimeService.Instance.AssemblyDirectory, "qr-chamfer");
                }
                return this.m_grfPath;
            }
        }

        private string QuickReturnCommonFiles { get; set; }

        /// <summary>
        /// LoadData sends commands only for EEPROM and Display.
        /// </summary>
        public enum GraphicWriteTarget
        {
            None,
            EEPROM,
            Display
        }

        public enum LED
        {
            Unknown,
            Background,
            GreenButton,
            RedButton,
            GreenArrow,
            RedArrow
        }

        public enum Mode
        {
            Unknown,
            On,
            Off,
            Blink
        }

        private class LedState
        {
            internal QuickReturnDevice.LED Led { get; set; }

            internal QuickReturnDevice.Mode Mode { get; set; }
        }

        /// <summary>
        /// A named display state. The constructor sets all five LEDs to Off, so a state without LED
        /// settings turns every LED off when shown. A parsed list replaces these entries rather
        /// than merging with them.
        /// </summary>
        private class QuickReturnState
        {
            internal QuickReturnState()
            {
                this.LedStates = new List<QuickReturnDevice.LedState>();
                this.LedStates.Add(new QuickReturnDevice.LedState { Led = QuickReturnDevice.LED.GreenButton, Mode = QuickReturnDevice.Mode.Off });
                this.LedStates.Add(new QuickReturnDevice.LedState { Led = QuickReturnDevice.LED.RedButton, Mode = QuickReturnDevice.Mode.Off });
                this.LedStates.Add(new QuickReturnDevice.LedState { Led = QuickReturnDevice.LED.GreenArrow, Mode = QuickReturnDevice.Mode.Off });
                this.LedStates.Add(new QuickReturnDevice.LedState { Led = QuickReturnDevice.LED.RedArrow, Mode = QuickReturnDevice.Mode.Off });
                this.LedStates.Add(new QuickReturnDevice.LedState { Led = QuickReturnDevice.LED.Background, Mode = QuickReturnDevice.Mode.Off });
            }

            internal void Dump()
            {
                LogHelper.Instance.Log(string.Format("State {0} showing at page {1}", this.Name, this.GraphicsAddress), LogEntryType.Info);
            }

            /// <summary>
            /// Four-digit hex EEPROM address, or null for a state created without a file.
            /// </summary>
            internal string GraphicsAddress { get; set; }

            internal string TextAddress { get; set; }

            internal string Name { get; set; }

            internal List<QuickReturnDevice.LedState> LedStates { get; private set; }
        }
    }
}
