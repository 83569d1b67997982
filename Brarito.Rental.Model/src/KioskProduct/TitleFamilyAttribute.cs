using System;

namespace Brarito.Rental.Model.KioskProduct
{
	/// <summary>
	/// Marks a TitleType member with the family it belongs to.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class TitleFamilyAttribute : Attribute
	{
		public TitleFamilyAttribute(TitleFamily titleFamily)
		{
			TitleFamily = titleFamily;
		}

		public TitleFamily TitleFamily { get; }
	}
}
