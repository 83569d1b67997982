using System;

namespace Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.TestData
{
	/// <summary>Helps keep related data elements together, for example of a property in KCS TestData, the related UI element, the read action to update the UI after reading the value, etc</summary>
	public class TestDataReadPropertyItem
	{
		public TestDataReadPropertyItem(string propertyName, Action<ReadTestDataValueResult> readFromKCS, Action defaultAction)
		{
			PropertyName = propertyName;
			ReadSuccessAction = readFromKCS;
			ReadFailAction = defaultAction;
		}

		public string PropertyName { get; set; }
		public Action<ReadTestDataValueResult> ReadSuccessAction { get; set; }
		public Action ReadFailAction { get; set; }
		/// <summary>
		/// Stays null until it has been read, and also stays null if the response was null.
		/// </summary>
		public ReadTestDataValueResult ReadResult { get; set; }
	}
}
