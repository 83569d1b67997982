/*
 * Reads and writes test-data properties addressed by category and property name, and reports
 * whether test data is enabled. Every result has a Success flag, and the read and write results
 * also carry an Errors list.
 */
using System.Collections.Generic;

namespace Brarito.Rental.Model.KioskClientService.TestData
{
    public interface IKioskClientServiceTestData
    {
        IIsTestDataEnabledResult GetIsTestDataEnabled();

        IReadTestDataValueResult ReadPropertyValue(string category, string propertyName);

        IWriteTestDataValueResult WritePropertyValue(string category, string propertyName, string propertyValue);
    }

    public interface IIsTestDataEnabledResult
    {
        bool Success { get; }

        bool IsTestDataEnabled { get; }
    }

    public interface IReadTestDataValueResult
    {
        bool Success { get; }

        string PropertyValue { get; }

        List<IError> Errors { get; }

        /// <summary>
        /// PropertyValue holds the value as a string; this returns it converted to T.
        /// </summary>
        T GetPropertyValue<T>();
    }

    public interface IWriteTestDataValueResult
    {
        bool Success { get; }

        List<IError> Errors { get; }
    }
}
