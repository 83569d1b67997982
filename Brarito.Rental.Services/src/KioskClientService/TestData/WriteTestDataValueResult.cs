/*
 * Result returned after writing a test data property. KioskClientServiceTestData passes the raw
 * WriteTestDataResponse to the static factory, which copies Success and converts each error into
 * an Error with the same Code and Message. A null response yields a null result, not a failed one.
 */
using System.Collections.Generic;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.TestData;

namespace Brarito.Rental.Services.KioskClientService.TestData
{
    public class WriteTestDataValueResult : IWriteTestDataValueResult
    {
        #region constuctor

        public WriteTestDataValueResult()
        {
            // Errors has only a getter, so this constructor is the only place the list is created.
            // The factory adds to this list instead of replacing it.
            Errors = new List<IError>();
        }

        #endregion constructor

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="WriteTestDataValueResult"/> is success.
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
        public List<IError> Errors { get; }

        public static IWriteTestDataValueResult CreateFromWriteTestDataResponse(WriteTestDataResponse readTestDataResponse)
        {
            WriteTestDataValueResult result = null;

            if (readTestDataResponse != null)
            {
                result = new WriteTestDataValueResult
                {
                    Success = readTestDataResponse.Success
                };

                // A null Errors list on the response leaves the result with an empty list.
                if (readTestDataResponse?.Errors != null)
                {
                    foreach (var error in readTestDataResponse.Errors)
                    {
                        // Each error is copied into this assembly's Error type, so the result
                        // holds no references to the response's error objects.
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
    }
}
