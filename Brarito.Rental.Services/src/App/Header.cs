namespace Brarito.Rental.Services.App
{
	public class Header
	{
		public Header(string key, string value)
		{
			Key = key;
			Value = value;
		}

		/// <summary>
		/// A header whose value is given as an object: its text.
		/// </summary>
		public Header(string key, object value) : this(key, value?.ToString())
		{
		}

		public string Key { get; set; }
		public string Value { get; set; }
	}
}
