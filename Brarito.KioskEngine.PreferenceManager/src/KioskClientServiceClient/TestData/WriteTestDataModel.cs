/*
 * Converts a write response into a result holding its success flag and a copy of its errors.
 */
using Brarito.Rental.Model;
using System.Collections.Generic;

namespace Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.TestData
{
	public class WriteTestDataResponse : BaseResponse
	{		
	}

	public class WriteTestDataValueResult
	{
		public bool Success { get; set; }
		/// <summary>
		/// Getter-only but assigned in the constructor, so it is never null; the factory adds to it
		/// in place.
		/// </summary>
		public List<IError> Errors { get; }

		/// <summary>Creates a WriteTestDataValueResult instance from a WriteTestDataResponse instance.</summary>
		/// <param name="readTestDataResponse">These APIResponses originate from the KCS</param>
		public static WriteTestDataValueResult CreateFromWriteTestDataResponse(WriteTestDataResponse readTestDataResponse)
		{
			// A null response returns null, which TestDataUtility treats as a failed write.
			WriteTestDataValueResult readTestDataValueResult = null;
			if (readTestDataResponse != null)
			{
				readTestDataValueResult = new WriteTestDataValueResult()
				{
					Success = readTestDataResponse.Success
				};

				if (readTestDataResponse?.Errors != null)
				{
					foreach (Brarito.Rental.Model.Error error in readTestDataResponse.Errors)
					{
						// Each entry is copied into the local Error type with the same code and
						// message.
						readTestDataValueResult.Errors.Add(new Error() { Code = error.Code, Message = error.Message });
					}
				}
			}

			return readTestDataValueResult;
		}

		public WriteTestDataValueResult()
		{
			Errors = new List<IError>();
		}
	}
}
