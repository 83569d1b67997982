using Brarito.Rental.Model;
using System;
using System.Collections.Generic;

namespace Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.TestData
{
	public class ReadTestDataResponse : BaseResponse
	{
		public String PropertyValue { get; set; }
	}

	public class ReadTestDataValueResult
	{
		public string PropertyValue { get; set; }
		public bool Success { get; set; }
		public List<IError> Errors { get; set; }

		/// <summary>Creates a ReadTestDataValueResult instance from a ReadTestDataResponse instance.</summary>
		/// <param name="readTestDataResponse">These APIResponses originate from the KCS</param>
		public static ReadTestDataValueResult CreateFromReadTestDataResponse(ReadTestDataResponse readTestDataResponse)
		{
			ReadTestDataValueResult readTestDataValueResult = null;
			if (readTestDataResponse != null)
			{
				readTestDataValueResult = new ReadTestDataValueResult() 
				{ 
					Success = readTestDataResponse.Success, 
					PropertyValue = readTestDataResponse.PropertyValue 
				};

				if (readTestDataResponse?.Errors != null)
				{
					foreach (Brarito.Rental.Model.Error error in readTestDataResponse.Errors)
					{
						// This relies on the constructor having created Errors; each error is
						// copied into the local Error type.
						readTestDataValueResult.Errors.Add(new Error() { Code = error.Code, Message = error.Message });
					}
				}
			}

			return readTestDataValueResult;
		}

		public ReadTestDataValueResult()
		{
			Errors = new List<IError>();
		}

		/// <summary>Returns the PropertyValue converted to the desired Type T</summary>
		public T GetPropertyValue<T>()
		{
			Type newType = typeof(T);
			bool nullableType = false;
			if (Nullable.GetUnderlyingType(typeof(T)) != null)
			{
				// KCSTestData will always return T, even if T was Nullable<XXX> for some reason.  If the null type needs to be returned, just return null
				newType = Nullable.GetUnderlyingType(typeof(T));
				nullableType = true;
			}

			try
			{
				return (T)Convert.ChangeType(PropertyValue, newType);
			}
			catch (Exception e)
			{
				if (nullableType)
				{
					return default(T);
				}
				// "throw e" resets the stack trace to this line.
				throw e;
			}
		}
	}

	public class Error : IError
	{
		public string Code { get; set; }
		public string Message { get; set; }
	}
}
