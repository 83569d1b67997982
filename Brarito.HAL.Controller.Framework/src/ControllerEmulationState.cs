using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Brarito.HAL.Core;

namespace Brarito.HAL.Controller.Framework
{
    /// <summary>
    /// Provides an interface to the emulated state of the HALController.
    /// This class exposes internal state information as well as offers notability
    /// into HALController execution. It is convienent for simulating multi-cycle
    /// operations.
    /// </summary>
    public sealed class ControllerEmulationState : EmulationStateConfig
    {
        /// <summary>
        /// Vended IDs persist under DataDirectory\SimulatedData\SimulatedVendData.ser, so a queue
        /// survives a process restart.
        /// </summary>
        private const string SubDirectory = "SimulatedData";
        private const string SerializedFileName = "SimulatedVendData.ser";
        private const string VendedIdsKey = "VendedIds";
        private string m_dataDirectory;
        private string m_backingFile;

        /// <summary>
        /// Returns the singleton instance.
        /// </summary>
        public static ControllerEmulationState Instance
        {
            get
            {
                return Singleton<ControllerEmulationState>.Instance;
            }
        }

        /// <summary>
        /// Resets the controller to known/default settings.
        /// </summary>
        public void Reset()
        {
            // Every expected result goes back to a success or idle value, so a test that changed
            // one does not leak into the next.
            ExpectedIsTrackClosedResult = true;
            ExpectedIsGripperClearResult = true;
            ExpectedIsVendDoorClosedResult = true;
            ExpectedGetResult = new GetResult { Code = GetResultCode.Success, HardwareError = PickerHardwareError.Success };
            ExpectedPutResult = new PutResult();
            ExpectedVersions = new string[] { "H101 Emulated controller board.", "H001 Emulated controller board.", "H002 Emulated controller board." };
            // Twelve aux and six picker sensor entries, all clear; a sensor enum value beyond
            // these sizes throws IndexOutOfRangeException.
            ExpectedIsAuxSensorBlocked = new bool[12];
            ExpectedHomeYResult = MotionResult.Success;
            ExpectedHomeXResult = MotionResult.Success;
            ExpectedIsPickerSensorBlocked = new bool[6];
            ExpectedMoveToResult = MotionResult.Success;
            ExpectedGetQlmStatusResult = QlmStatus.Empty;
            ExpectedMoveToVendResult = MotionResult.Success;
            ExpectedMoveAbsoluteResult = MotionResult.Success;
            ExpectedGetQlmDoorStatusResult = QlmDoorStatus.Closed;
            ExpectedCheckPickerEdgesResult = PickerEdgeCheckResult.Clear;
            // The picker-full results cycle through a CircularList, so calls alternate empty then
            // full.
            ExpectedIsPickerFullResult.Clear();
            ExpectedIsPickerFullResult.AddRange(new bool[] { false, true });
            ExpectedEngageQlmResult = QlmMotionResult.Success;
            // Copies the engage result, so disengage also starts as success.
            ExpectedDisengageQlmResult = ExpectedEngageQlmResult;
            ExpectedGripperPeekResult = GripperPeekResult.Empty;
            ExpectedSetGripperArmResult = false;
            ExpectedQlmInBayStatus = true;
            // Load the vended dvds.
            m_vendedIds = Load();
        }

        /// <summary>
        /// Gets or sets the expected versions for the controller.
        /// </summary>
        public string[] ExpectedVersions { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the GetInventory method.
        /// </summary>
        public GetResult ExpectedGetResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the PutDisc method.
        /// </summary>
        public PutResult ExpectedPutResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the EngageQlm method.
        /// </summary>
        public QlmMotionResult ExpectedEngageQlmResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the QlmHalt method.
        /// </summary>
        public bool ExpectedQlmHaltResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the QlmLock method.
        /// </summary>
        public bool ExpectedQlmLockResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the QlmUnLock method.
        /// </summary>
        public bool ExpectedQlmUnLockResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the GripperMotionPush method.
        /// </summary>
        public bool ExpectedGripperPushResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the GripperMotionPeek method.
        /// </summary>
        public GripperPeekResult ExpectedGripperPeekResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the VendDoorHalt method.
        /// </summary>
        public bool ExpectedSetVendDoorResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the IsTrackOpen method.
        /// </summary>
        public bool ExpectedIsTrackOpenResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the SetSlotId method.
        /// </summary>
        public string ExpectedPreviousIdResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the QlmMotionDisengage method.
        /// </summary>
        public QlmMotionResult ExpectedDisengageQlmResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the HomeXAxis method.
        /// </summary>
        public MotionResult ExpectedHomeXResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the HomeYAxis method.
        /// </summary>
        public MotionResult ExpectedHomeYResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the SetGripperArms method.
        /// </summary>
        public bool ExpectedSetGripperArmResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the IsTrackClosed method.
        /// </summary>
        public bool ExpectedIsTrackClosedResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the IsMotorErrored method.
        /// </summary>
        public bool ExpectedIsMotorErroredResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the ExpectedIsGripperClear method.
        /// </summary>
        public bool ExpectedIsGripperClearResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the ExpectedMoveTo method.
        /// </summary>
        public MotionResult ExpectedMoveToResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the SetGripperFingerFunction method.
        /// </summary>
        public bool ExpectedSetGripperFingerResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the IsVendDoorClosed method.
        /// </summary>
        public bool ExpectedIsVendDoorClosedResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the RollerToPosition method.
        /// </summary>
        public bool ExpectedRollerToPositionResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the RollerOut method.
        /// </summary>
        public bool ExpectedRollerOutResult { get; set; }

        /// <summary>
        /// Gets or sets the expect result for the ControllerReset method.
        /// </summary>
        public bool ExpectedControllerResetResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the RollerIn method.
        /// </summary>
        public bool ExpectedRollerInResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the RollerStop method.
        /// </summary>
        public bool ExpectedStopRollerResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the GetQlmStatus method.
        /// </summary>
        public QlmStatus ExpectedGetQlmStatusResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the GoTo method.
        /// </summary>
        public MotionResult ExpectedMoveToVendResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the MoveAbsolute method.
        /// </summary>
        public MotionResult ExpectedMoveAbsoluteResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the IsAtVendDoorLocation method.
        /// </summary>
        public bool ExpectedIsAtVendDoorLocationResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the IsAuxSensorBlocked(AuxSensor) method.
        /// </summary>
        public bool[] ExpectedIsAuxSensorBlocked { get; private set; }

        /// <summary>
        /// Gets or sets the expected result for the WaitForAuxSensorsToBlock method.
        /// </summary>
        public bool ExpectedWaitForAuxSensorsToBlockResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the WaitForAuxSensorsToClear method.
        /// </summary>
        public bool ExpectedWaitForAuxSensorsToClearResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result of the IsPickerSensorBlocked method.
        /// </summary>
        public bool[] ExpectedIsPickerSensorBlocked { get; private set; }

        /// <summary>
        /// Gets or sets the expected result for the GetQlmDoorStatus method.
        /// </summary>
        public QlmDoorStatus ExpectedGetQlmDoorStatusResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the WaitForPickerSensorsToBlock method.
        /// </summary>
        public bool ExpectedWaitForPickerSensorsToBlockResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the WaitForPickerSensorsToClear method.
        /// </summary>
        public bool ExpectedWaitForPickerSensorsToClearResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the CheckPickerEdges method.
        /// </summary>
        public PickerEdgeCheckResult ExpectedCheckPickerEdgesResult { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the IsQlmInBay method.
        /// </summary>
        public bool ExpectedQlmInBayStatus { get; set; }

        /// <summary>
        /// Gets or sets the expected result for the SetSlotIdExpectedCall.
        /// </summary>
        public string ExpectedSetSlotIdPreviousIdResult { get; set; }

        /// <summary>
        /// Gets or to set the expected result for the SetSlotId method.
        /// </summary>
        public bool ExpectedSetSlotIdIsDuplicateInventoryResult { get; set; }

        /// <summary>
        /// Gets the expected result for the LookupSlotId method.
        /// </summary>
        public Location ExpectedLookupResult
        {
            get { return m_expectedLookupResult; }
        }

        /// <summary>
        /// Gets the expected result set for the IsPickerFull method.
        /// </summary>
        public CircularList<bool> ExpectedIsPickerFullResult
        {
            // Created lazily because Reset runs from the constructor and uses this list.
            get { return m_expectedIsPickerFullResult ?? (m_expectedIsPickerFullResult = new CircularList<bool>()); }
        }

        private List<string> m_vendedIds = new List<string>();
        private CircularList<bool> m_expectedIsPickerFullResult;
        private Location m_expectedLookupResult;

        /// <summary>
        /// Initializes a new instance of the ControllerEmulationState class.
        /// </summary>
        private ControllerEmulationState()
        {
            // Called with logging on only here, so the message about creating the folder appears
            // once at start-up.
            CheckOrCreateBackingStoreDirectory(true);
            Reset();
        }

        /// <summary>
        /// Container for all emulated 'gets'
        /// </summary>
        /// <param name="name">The name of the emlated property</param>
        /// <returns>An object bag of values</returns>
        protected override object GetEmulated( string name )
        {
            // Each read pops the oldest queued ID and writes the shorter queue back to disk; an
            // empty queue throws ArgumentOutOfRangeException.
            if ( string.Compare( name, "ExpectedVendedDiscIDs", true ) == 0 )
            {
                string retVal = m_vendedIds[ 0 ];
                m_vendedIds.RemoveAt( 0 ); // forget it.                
                Flush();
                return retVal;
            }
            return null;
        }

        /// <summary>
        /// Container for all emulated 'sets'
        /// </summary>
        /// <param name="name">The property being set</param>
        /// <param name="value">The values being set</param>
        /// <returns>true if handled; otherwise false.</returns>
        protected override bool ProcessOption( string name, object[] value )
        {
            // Replaces the whole cycle with the values given, in order.
            if ( string.Compare( "ExpectedIsPickerFullResult.Set", name, true ) == 0 )
            {
                ExpectedIsPickerFullResult.Clear();
                foreach ( bool item in value )
                {
                    ExpectedIsPickerFullResult.Add( item );
                }
                return true;
            }
            if ( string.Compare( "ExpectedLookupResult.Set", name, true ) == 0 )
            {
                // Expects exactly two boxed ints, deck then slot; other types throw
                // InvalidCastException.
                int deck = ( int )value[ 0 ], slot = ( int )value[ 1 ];
                m_expectedLookupResult = new Location( deck, slot );
                return true;
            }
            if ( string.Compare( "ExpectedVendedDiscIDs.Set", name, true ) == 0 )
            {
                // New IDs are appended after any already queued, then persisted at once.
                foreach ( string item in value )
                {
                    m_vendedIds.Add( item );
                }
                Flush();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads a vended ID stack from whatever store it's backed with.
        /// </summary>
        /// <returns>A list of vended IDs if any.</returns>
        private List<string> Load()
        {
            // If the folder cannot be made, the queue starts empty rather than failing the caller.
            if (!CheckOrCreateBackingStoreDirectory(false))
            {
                return new List<string>();
            }
            List<string> result = null;
            if (!File.Exists(BackingFile))
            {
                LogHelper.Instance.Log("There is not a simulated vend stack to deserialize.");
                return new List<string>();
            }
            try
            {
                using (FileStream stream = File.OpenRead(BackingFile))
                using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<string>));
                    result = ( List<string> )serializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                // A corrupt or unreadable file yields an empty queue, and the file stays until the
                // next Flush overwrites it.
                LogHelper.Instance.Log("Unable to deserialize simulation vended stack.", ex);
                return new List<string>();
            }
            // Deserialize can return null, so an empty list is substituted.
            return result ?? new List<string>();
        }

        /// <summary>
        /// Writes the vended data to whatever store it back with.
        /// </summary>
        private void Flush()
        {
            if (!CheckOrCreateBackingStoreDirectory(false))
            {
                return;
            }
            // File.Create truncates, so the file always holds exactly the current queue.
            using ( FileStream stream = File.Create( Path.Combine( DataDirectory, SerializedFileName ) ) )
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<string>));
                serializer.Serialize( stream, m_vendedIds );
            }
        }

        /// <summary>
        /// Checks to ensure the data directory exists.
        /// </summary>
        /// <param name="log">Whether to log on error.</param>
        /// <returns>True if the directory exists otherwise false.</returns>
        private bool CheckOrCreateBackingStoreDirectory(bool log)
        {
            if (!Directory.Exists(DataDirectory))
            {
                if(log)
                {
                    LogHelper.Instance.Log("simvend directory doesn't exist; creating.", LogEntryType.Info);
                }
                try
                {
                    Directory.CreateDirectory(DataDirectory);
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("Unable to create simulatedvend directory.", ex);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gets the backing directory.
        /// </summary>
        private string DataDirectory
        {
            get
            {
                // Cached on first use, so a later change to the configured data directory is not
                // seen.
                return m_dataDirectory ?? (m_dataDirectory = Path.Combine(ControllerConfiguration.Instance.DataDirectory, SubDirectory));
            }
        }

        /// <summary>
        /// Gets the instance's data file.
        /// </summary>
        private string BackingFile
        {
            get
            {
                return string.IsNullOrEmpty(m_backingFile) ? (m_backingFile = Path.Combine(DataDirectory, SerializedFileName)) : m_backingFile;
            }
        }
    }
}
