/*
 * Caches a snapshot of the kiosk's hardware configuration and exposes it through IHardwareState.
 * Every public getter calls Initialize while IsInitialized is false, and Initialize runs Refresh.
 * Refresh hands RefreshPropertiesCallback to HardwareService.Instance.RefreshHardwareState. The
 * callback copies the MachineConfiguration values into private fields, derives the QLM deck and
 * merchandise type, and sets IsInitialized. A rejected or failing configuration leaves
 * IsInitialized false, so the next getter call triggers another refresh and returns whatever the
 * fields last held. MachineConfigurationExtensions supplies the validity check that the callback
 * uses.
 */
using Brarito.Core;
using Brarito.HAL.Client;
using Brarito.HAL.Client.Executors;
using Brarito.HAL.Component.Model;
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.HardwareServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace Brarito.HardwareServices.Proxy
{
    public class HardwareState : IHardwareState
    {
        /// <summary>
        /// Holds the enum's default value until a successful refresh; the getter returns it cast to
        /// int.
        /// </summary>
        private CameraGeneration _cameraGeneration;

        public int CurrentCameraGeneration
        {
            get
            {
                // A failed refresh leaves IsInitialized false, so each read retries Initialize and
                // then returns the field's current value, whether or not the retry succeeded.
                if(IsInitialized == false)
                {
                    Initialize();
                }
                return (int)_cameraGeneration;
            }
        }

        private BarcodeServices _barcodeServices;

        public int BarcodeDecoder
        {
            get
            {
                if (IsInitialized == false)
                {
                    Initialize();
                }
                return (int)_barcodeServices;
            }
        }

        /// <summary>
        /// The getter converts this HAL enum to the KioskEngine enum by a direct cast, so the two
        /// enums must keep matching underlying values.
        /// </summary>
        private Brarito.HAL.Component.Model.AirExchangerStatus _airExchangerStatus;
        public Brarito.KioskEngine.ComponentModel.HardwareServices.AirExchangerStatus ExchangerStatus
        {
            get
            {
                if (IsInitialized == false)
                {
                    Initialize();
                }
                return (Brarito.KioskEngine.ComponentModel.HardwareServices.AirExchangerStatus)_airExchangerStatus;
            }
        }
        private Brarito.HAL.Component.Model.ExchangerFanStatus _exchangerFanStatus;
        public string AirExchangerFanStatus
        {
            get
            {
                if (IsInitialized == false)
                {
                    Initialize();
                }
                return _exchangerFanStatus.ToString();
            }
        }

		/// <summary>
		/// Starts empty, so reads before any successful refresh yield no tuples; each successful
		/// callback replaces the whole list.
		/// </summary>
		private List<Location> _excludedSlots = new List<Location>();

        public IEnumerable<Tuple<int, int>> ExcludedLocations
        {
            get
            {
                if (IsInitialized == false)
                {
                    Initialize();
                }
                // The Select captures the list that is current at the time of the call, so an
                // enumerable already handed out keeps enumerating that list even after a later
                // refresh assigns a new one.
                return _excludedSlots.Select(l => Tuple.Create<int, int>(l.Deck, l.Slot));
            }
        }

        private int _maxDeck;

        public int MaxDeck
        {
            get
            {
                if (IsInitialized == false)
                {
                    Initialize();
                }
                return _maxDeck;
            }
        }

        private int _maxSlot;
        public int MaxSlot
        {
            get
            {
                if (IsInitialized == false)
                {
                    Initialize();
                }
                return _maxSlot;
            }
        }

        private bool _vmzConfigured;
        public bool VMZConfigured
        {
            get
            {
                if (IsInitialized == false)
                {
                    Initialize();
                }
                return _vmzConfigured;
            }
        }
        private bool _dense;
        public bool IsDenseMachine
        {
            get
            {
                if (IsInitialized == false)
                {
                    Initialize();
                }
                return _dense;
            }
        }

        /// <summary>
        /// Reads as 1 until a refresh supplies the machine's own value.
        /// </summary>
        private int _bufferSlot = 1;
        public int BufferSlot
        {
            get
            {
                if(IsInitialized == false)
                {
                    Initialize();
                }
                return _bufferSlot;
            }
        }

        /// <summary>
        /// Null when VMZ is configured; otherwise one past MaxDeck, as set in
        /// RefreshPropertiesCallback.
        /// </summary>
        private int? _qlmDeckAsNumber;
        public int? QlmDeckAsNumber
        {
            get
            {
                if (IsInitialized == false)
                {
                    Initialize();
                }
                return _qlmDeckAsNumber;
            }
        }

        private string _qlmDeckAsString;
        public string QlmDeckAsString
        {
            get
            {
                if (IsInitialized == false)
                {
                    Initialize();
                }
                return _qlmDeckAsString;
            }
        }


        /// <summary>
        /// Changes to "VMZ2" after a refresh that reports VMZ as configured.
        /// </summary>
        private string _merchType = "QLM"; // set to QLM by default

        public string MerchandizeType
        {
            get
            {
                if (IsInitialized == false)
                {
                    Initialize();
                }
                return _merchType;
            }
        }

        /// <summary>
        /// The callback stores and logs this value, but no member of this class exposes it.
        /// </summary>
        private string _doorSensorStatus;

        /// <summary>
        /// Only RefreshPropertiesCallback writes this. It is true after a full successful copy, and
        /// false after an invalid configuration or an exception.
        /// </summary>
        public bool IsInitialized
        {
            get;
            private set;
        }

        /// <summary>
        /// Does not set IsInitialized itself; that depends on the outcome of the callback.
        /// </summary>
        public void Initialize()
        {
            LogHelper.Instance.Log("Initialize Hardware State.", LogEntryType.Debug);
            Refresh();
        }

        /// <summary>
        /// Used as a 0/1 flag through Interlocked so that an overlapping Refresh call can be
        /// detected and logged.
        /// </summary>
        private int _isRunning = 0;

        public void Refresh()
        {
            if (Interlocked.CompareExchange(ref _isRunning, 1, 0) == 1) // if it returns 1, that means the value was already set, second call to refresh is bad.
            {
                LogHelper.Instance.Log("Refresh Hardware State is already running.", LogEntryType.Debug);
            }

            try
            {
                // The finally clears the flag once RefreshHardwareState returns; when the callback
                // runs relative to that depends on HardwareService.
                HardwareService.Instance.RefreshHardwareState(RefreshPropertiesCallback);
            }
            finally
            {
                _isRunning = 0; // set to false, anyway. 
            }
        }

        private void RefreshPropertiesCallback(MachineConfiguration mc)
        {
            try
            {
                // Checked first, so a configuration with zero MaxDeck, zero MaxSlot or null
                // ExcludedSlots leaves every cached field unchanged.
                if (mc.IsNotValid())
                {
                    LogHelper.Instance.Log("Bypassing update of hardware state properties since the MachineConfiguration is not valid.  Setting initialized flag to false.");
                    IsInitialized = false;
                    return;
                }

                _cameraGeneration = mc.CurrentCameraGeneration;
                LogHelper.Instance.Log(string.Format("Camera Generation: {0}", _cameraGeneration));

                _barcodeServices = mc.BarcodeDecoder;
                LogHelper.Instance.Log(string.Format("Barcode Decoder: {0}", _barcodeServices));

                _airExchangerStatus = mc.AirExchangerStatus;
                LogHelper.Instance.Log(string.Format("Air Exchanger Status: {0}", _airExchangerStatus));

                _exchangerFanStatus = mc.AirExchangerFanStatus;
                LogHelper.Instance.Log(string.Format("Air Exchanger Fan Status: {0}", _exchangerFanStatus));

                _doorSensorStatus = mc.DoorSensorStatus;
                LogHelper.Instance.Log("Door Sensor Status: " + _doorSensorStatus);


                // ToList builds a new list from the configuration's items. Null maps to an empty
                // list, although IsNotValid has already rejected null.
                _excludedSlots = mc.ExcludedSlots == null ? new List<Location>() : mc.ExcludedSlots.ToList();
                LogHelper.Instance.Log(string.Format("Excluded Slots Count: {0}", _excludedSlots.Count()));

                _maxDeck = mc.MaxDeck;
                LogHelper.Instance.Log(string.Format("Max Deck: {0}", _maxDeck));

                _maxSlot = mc.MaxSlot;
                LogHelper.Instance.Log(string.Format("Max Slot: {0}", _maxSlot));

                _vmzConfigured = mc.VMZConfigured;
                LogHelper.Instance.Log(string.Format("VMZConfigured: {0}", _vmzConfigured));

                _dense = mc.IsDenseMachine;
                LogHelper.Instance.Log(string.Format("Is Dense Machine: {0}", _dense));

                _bufferSlot = mc.BufferSlot;
                LogHelper.Instance.Log(string.Format("Buffer Slot: {0}", _bufferSlot));

                // Example: MaxDeck 10 without VMZ gives QLM deck 11 and the string "11"; with VMZ
                // both values are null.
                _qlmDeckAsNumber = _vmzConfigured ? null : (int?)(_maxDeck + 1);

                _qlmDeckAsString = _qlmDeckAsNumber.HasValue ? _qlmDeckAsNumber.ToString() : null;
                LogHelper.Instance.Log(string.Format("QLM Deck: {0}, {1}", _qlmDeckAsNumber, _qlmDeckAsString));

                _merchType = _vmzConfigured ? "VMZ2" : "QLM";
                LogHelper.Instance.Log("Merchandize Type: " + _merchType);

                LogHelper.Instance.Log("End Processing Refresh Hardware State.  Setting initialized flag to true.");
                // Set last, so an exception anywhere above leaves the flag false, while any fields
                // assigned before the exception keep their new values.
                IsInitialized = true;
            }
            catch (Exception ex)
            {
                LogHelper.Instance.LogException("Exception running the RefreshePropertiesCallback for HardwareState refresh!  Setting initialized flag to false.", ex);
                IsInitialized = false;
            }

        }
    }

    public static class MachineConfigurationExtensions
    {
        /// <summary>
        /// Returns true for a configuration that reports zero decks, zero slots or a null
        /// excluded-slot list. mc itself must not be null, because its members are read directly.
        /// </summary>
        public static bool IsNotValid(this MachineConfiguration mc)
        {
            if (mc.MaxDeck == 0)
            {
                return true;
            }

            if (mc.MaxSlot == 0)
            {
                return true;
            }

            if (mc.ExcludedSlots == null)
            {
                return true;
            }

            return false;
        }

    }
}
