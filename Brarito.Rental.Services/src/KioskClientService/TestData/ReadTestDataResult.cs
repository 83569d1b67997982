using System;
using System.Collections.Generic;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.TestData;

namespace Brarito.Rental.Services.KioskClientService.TestData
{
    /// <summary>
    /// Test data value with its errors; Errors always starts as an empty list.
    /// </summary>
    public class ReadTestDataValueResult : IReadTestDataValueResult
    {
        #region Constructor

        public ReadTestDataValueResult()
        {
            Errors = new List<IError>();
        }

        #endregion

        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        /// <value>
        /// The property value.
        /// </value>
        public string PropertyValue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ReadTestDataValueResult"/> is success.
        /// </summary>
        /// <value>
        ///   <c>true</c> if success; otherwise, <c>false</c>.
        /// </value>
        public bool Success { get; set; }

        /// <summary>
        /// Gets or sets the errors.
        /// </summary>
        /// <value>
        /// The errors.
        /// </value>
        public List<IError> Errors { get; set; }

        /// <summary>
        /// Returns null for a null response; otherwise the service errors are copied as Error
        /// objects.
        /// </summary>
        public static IReadTestDataValueResult CreateFromReadTestDataResponse(ReadTestDataResponse readTestDataResponse)
        {
            ReadTestDataValueResult result = null;

            if (readTestDataResponse != null)
            {
                result = new ReadTestDataValueResult
                {
                    Success = readTestDataResponse.Success,
                   PropertyValue =  readTestDataResponse.PropertyValue
                };

                if (readTestDataResponse?.Errors != null)
                {
                    foreach (var error in readTestDataResponse.Errors)
                    {
                        result.Errors.Add(new Error
                        {
                            Code = error.Code,
                            Message = error.Message
                        });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Converts the text value to T. For a nullable T the conversion targets the underlying
        /// type; for example int? with "abc" yields null, while int with "abc" throws.
        /// </summary>
        public T GetPropertyValue<T>()
        {
            var t = typeof(T);

            var u = Nullable.GetUnderlyingType(typeof(T));
            
            if (u != null)
            {
                t = u;
            }

            try
            {
                return (T)Convert.ChangeType(PropertyValue, t);
            }
            catch (Exception e)
            {
                if (u != null)
                {
                    return default(T);
                }
                // Rethrowing this way restarts the exception's stack trace at this line.
                throw e;
            }
        }
    }

    /// <summary>
    /// Code and message of one error returned by the service.
    /// </summary>
    public class Error: IError
    {
        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        /// <value>
        /// The code.
        /// </value>
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message { get; set; }
    }
}
