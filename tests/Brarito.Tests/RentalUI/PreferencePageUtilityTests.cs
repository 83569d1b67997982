/*
 * Drives PreferencePageUtility against a stubbed test-data service. The stub's reads succeed, or
 * fail with error E1, according to m_readSucceeds, and its writes are recorded as
 * category/property=value. Each test reads the property items, runs their read actions and then
 * tries a save, checking which callback ran, what was written and which messages reached the UI.
 */
using System;
using System.Collections.Generic;
using Brarito.Core;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService;
using Brarito.Rental.Model.KioskClientService.TestData;
using Brarito.Rental.UI.Controls.PreferencePages;
using Xunit;

namespace Brarito.Tests.RentalUI
{
    /// <summary>
    /// The test-data preference pages read the kiosk client service's test values and write the
    /// edited ones back.
    /// </summary>
    [Collection("Kiosk engine")]
    public class PreferencePageUtilityTests : IDisposable
    {
        private readonly List<string> m_writes = new List<string>();
        /// <summary>
        /// The stub reads this at call time, so a test can set it after the constructor has run.
        /// </summary>
        private bool m_readSucceeds = true;

        public PreferencePageUtilityTests()
        {
            var testData = Stub<IKioskClientServiceTestData>.Of((name, args) =>
            {
                if (name == "ReadPropertyValue")
                    return Result<IReadTestDataValueResult>(m_readSucceeds, m_readSucceeds ? null : new List<IError> { Error("E1", "down") });
                if (name == "WritePropertyValue")
                {
                    m_writes.Add($"{args[0]}/{args[1]}={args[2]}");
                    return Result<IWriteTestDataValueResult>(true, null);
                }
                return null;
            });
            ServiceLocator.Instance.AddService(typeof(IKioskClientService), Stub<IKioskClientService>.Of((name, args) => name == "get_TestData" ? testData : null));
        }

        public void Dispose()
        {
            ServiceLocator.Instance.RemoveService(typeof(IKioskClientService));
        }

        /// <summary>
        /// Result stub that exposes only Success and Errors; it serves for both read and write
        /// results.
        /// </summary>
        private static T Result<T>(bool success, List<IError> errors)
        {
            return Stub<T>.Of((name, args) => name == "get_Success" ? (object)success : name == "get_Errors" ? errors : null);
        }

        private static IError Error(string code, string message)
        {
            return Stub<IError>.Of((name, args) => name == "get_Code" ? code : name == "get_Message" ? (object)message : null);
        }

        [Fact]
        public void ReadThenSave_RunsTheReadActionsAndWritesToTheCategory()
        {
            var utility = new PreferencePageUtility { CategoryName = "TransactionService" };
            bool succeeded = false;
            // Each item pairs a property name with a success callback and a failure callback; this
            // one records the result's Success.
            var items = new List<PreferencePageReadPropertyItem> { new PreferencePageReadPropertyItem("Authorize.LiveCall", r => succeeded = r.Success, () => { }) };

            utility.ReadKCSTestDataProperties(items);
            utility.ProcessReadActions(items);
            // The write is expected to go to the utility's CategoryName and is recorded as
            // TransactionService/Authorize.LiveCall=False.
            utility.WriteKCSTestDataProperty("Authorize.LiveCall", "False");

            Assert.True(succeeded);
            Assert.Equal(new[] { "TransactionService/Authorize.LiveCall=False" }, m_writes);
        }

        [Fact]
        public void FailedRead_ShowsTheServiceErrorsAndRefusesTheSave()
        {
            m_readSucceeds = false;
            var messages = new List<string>();
            var utility = new PreferencePageUtility { CategoryName = "TransactionService", UpdateUIErrorMessage = messages.Add };
            bool failed = false;
            var items = new List<PreferencePageReadPropertyItem> { new PreferencePageReadPropertyItem("Authorize.Email", r => { }, () => failed = true) };

            utility.ReadKCSTestDataProperties(items);
            utility.ProcessReadActions(items);
            // After a failed read the save must be refused, so no write reaches the service.
            utility.WriteKCSTestDataProperty("Authorize.Email", "a@b.example");

            Assert.True(failed);
            Assert.Empty(m_writes);
            // Service errors are shown after the property name as (code) message, and the refused
            // save adds a second message that starts with Save of property and the property name.
            Assert.Equal("Error in KCS reading property Authorize.Email: (E1) down", messages[0]);
            Assert.StartsWith("Save of property Authorize.Email aborted", messages[1]);
        }
    }
}
