using System;
using System.Collections.Generic;
using System.Linq;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// The call's duration and the provider instructions of a remote service result (kiosk services proxy, 031).
    /// </summary>
    public partial class RemoteServiceResult
    {
        public TimeSpan ExecutionTime { get; set; }

        public List<RemoteServiceProviderInstruction> InnerInstructions { get; } = new List<RemoteServiceProviderInstruction>();

        public void AddError(string code, string description, string details)
        {
            Errors.Add(Error.NewError(code, description, details));
        }

        /// <summary>
        /// The result as JSON for the log, with every text property masked but its last four characters.
        /// </summary>
        public string ToObfuscatedString()
        {
            ObfuscationHelper obfuscation = new ObfuscationHelper();
            return new
            {
                Success,
                Errors,
                ExecutionTime,
                InnerInstructions,
                Properties = Properties.ToDictionary(p => p.Key, p => p.Value is string text ? obfuscation.ObfuscateStringData(text, 0, 4) : p.Value)
            }.ToJson();
        }
    }
}
