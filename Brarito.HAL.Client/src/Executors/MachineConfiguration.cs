/*
 * Fetches the controller configuration from the hardware service as serialized text and copies it
 * into this object's properties one by one. The service comes from the constructor; an instance
 * made with the parameterless constructor has no service and only carries values. Dispose does
 * nothing.
 */
using System;
using System.Collections.Generic;
using Brarito.Core;
using Brarito.HAL.Component.Model;

namespace Brarito.HAL.Client.Executors
{
    /// <summary>
    /// Reads the machine's layout and devices from the service ("config get controller"); the values stay
    /// at their defaults (MaxDeck 0) when the service can't be read.
    /// </summary>
    public class MachineConfiguration : IDisposable
    {
        private readonly HardwareService m_service;

        public MachineConfiguration(HardwareService service)
        {
            m_service = service;
        }

        public int MaxDeck { get; set; }
        public int MaxSlot { get; set; }
        public List<Location> ExcludedSlots { get; set; }
        public CameraGeneration CurrentCameraGeneration { get; set; }
        public BarcodeServices BarcodeDecoder { get; set; }
        public AirExchangerStatus AirExchangerStatus { get; set; }
        public ExchangerFanStatus AirExchangerFanStatus { get; set; }
        public string DoorSensorStatus { get; set; }
        public bool VMZConfigured { get; set; }
        public bool IsDenseMachine { get; set; }
        public int BufferSlot { get; set; }

        public HardwareCommandResult Run()
        {
            string answer;
            HardwareCommandResult result = m_service.Execute("config get controller", out answer);
            // On a failed result or a null answer the result is returned before any property is
            // touched, so earlier values stay as they were.
            if (!result.Success || answer == null)
                return result;
            // The answer is read into a separate instance and each property is copied over, so a
            // caller holding this object sees the new values. Any property added here must also be
            // copied below, or Run leaves it unset.
            var read = answer.ToObject<MachineConfiguration>();
            MaxDeck = read.MaxDeck;
            MaxSlot = read.MaxSlot;
            ExcludedSlots = read.ExcludedSlots;
            CurrentCameraGeneration = read.CurrentCameraGeneration;
            BarcodeDecoder = read.BarcodeDecoder;
            AirExchangerStatus = read.AirExchangerStatus;
            AirExchangerFanStatus = read.AirExchangerFanStatus;
            DoorSensorStatus = read.DoorSensorStatus;
            VMZConfigured = read.VMZConfigured;
            IsDenseMachine = read.IsDenseMachine;
            BufferSlot = read.BufferSlot;
            return result;
        }

        /// <summary>
        /// Builds an instance without a service; it only carries values, and Run needs an instance
        /// made with the service constructor.
        /// </summary>
        public MachineConfiguration()
        {
        }

        public void Dispose()
        {
        }
    }
}
