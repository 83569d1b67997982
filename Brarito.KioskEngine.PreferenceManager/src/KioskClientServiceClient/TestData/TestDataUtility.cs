/*
 * Coordinates reading a list of test-data properties and writing single properties back, reporting
 * problems through the UpdateUIErrorMessage callback. Callers set CategoryName and the callback,
 * then await ReadKCSTestDataProperties. Next, ProcessReadActions runs each item's success or fail
 * action. WriteKCSTestDataProperty refuses to write unless the last read succeeded for every item,
 * so the read must come first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.TestData
{
	public class TestDataUtility
	{
		/// <summary>
		/// Starts false, so writes are refused until a read pass has succeeded.
		/// </summary>
		public bool ReadDataSucceeded { get; set; }
		public string CategoryName { get; set; }
		public Action<string> UpdateUIErrorMessage { get; set; }

		/// <summary>
		/// Reads run one after another. An empty list sets ReadDataSucceeded to true, while a null
		/// list leaves it unchanged.
		/// </summary>
		public async Task ReadKCSTestDataProperties(List<TestDataReadPropertyItem> readPropertyItems)
		{
			if (readPropertyItems != null)
			{
				bool readSuccess = true;
				foreach (TestDataReadPropertyItem eachReadPropertyItem in readPropertyItems)
				{
					var apiResponse = await KioskClientServiceTestDataClient.ReadPropertyValue(CategoryName, eachReadPropertyItem.PropertyName);					
					eachReadPropertyItem.ReadResult = ReadTestDataValueResult.CreateFromReadTestDataResponse(apiResponse?.Response);

					// A missing response gives a null result, which counts as a failure just like
					// Success being false.
					if (eachReadPropertyItem.ReadResult == null || !eachReadPropertyItem.ReadResult.Success)
					{
						readSuccess = false;
					}
				}

				ReadDataSucceeded = readSuccess;
			}
		}

		public void ProcessReadActions(List<TestDataReadPropertyItem> readPropertyItems)
		{
			if (readPropertyItems != null)
			{
				foreach (TestDataReadPropertyItem readPropertyItem in readPropertyItems)
				{
					if (readPropertyItem.ReadResult != null && readPropertyItem.ReadResult.Success)
					{
						readPropertyItem.ReadSuccessAction.Invoke(readPropertyItem.ReadResult);
					}
					else
					{
						readPropertyItem.ReadFailAction.Invoke();
						// Sends one message per failed item. ReadTestDataValueResult always
						// creates an Errors list, so the generic text is used only when the result
						// itself is null.
						SetErrorMessage("Error in KCS reading property " + readPropertyItem.PropertyName + ": ", readPropertyItem.ReadResult?.Errors, "Unable to read property " + readPropertyItem.PropertyName);
					}
				}
			}
		}

		public async Task WriteKCSTestDataProperty(string propertyName, string propertyValue)
		{
			if (ReadDataSucceeded)
			{
				var apiResponse = await KioskClientServiceTestDataClient.WritePropertyValue(CategoryName, propertyName, propertyValue);
				var writeTestDataValueResult = WriteTestDataValueResult.CreateFromWriteTestDataResponse(apiResponse?.Response);
				if (writeTestDataValueResult?.Success == true)
				{
					UpdateUIErrorMessage?.Invoke(null);
				}
				else
				{
					SetErrorMessage("Error in KCS saving property " + propertyName + " with value '" + propertyValue + "': ", writeTestDataValueResult?.Errors, "Unable to save property " + propertyName);
				}
			}
			else
			{
				UpdateUIErrorMessage?.Invoke("Save of property " + propertyName + " aborted because prior read failed.  Exit F4 screen and re-enter to attempt data reload.");
			}
		}

		/// <summary>
		/// Joins errors as "(code) message" separated by ", ". For errors E1 "a" and E2 "b" the
		/// text is the header followed by "(E1) a, (E2) b"; an empty list yields only the header.
		/// </summary>
		public void SetErrorMessage(string messageHeader, List<Rental.Model.IError> errors, string genericErrorMessage)
		{
			if (errors != null)
			{
				StringBuilder errorBuilder = new StringBuilder(messageHeader);
				string seperator = null;
				foreach (Rental.Model.IError error in errors)
				{
					errorBuilder.Append(seperator + "(" + error.Code + ") " + error.Message);
					seperator = ", ";
				}

				UpdateUIErrorMessage?.Invoke(errorBuilder.ToString());
			}
			else
			{
				UpdateUIErrorMessage?.Invoke(genericErrorMessage);
			}
		}
	}
}
