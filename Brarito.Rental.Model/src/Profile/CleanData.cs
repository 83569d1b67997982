/*
 * Interfaces for a profile view of named tables, where each table exposes key-value entries both
 * as a list and as a dictionary keyed by string.
 */
using Brarito.Rental.Model.KioskData;
using Brarito.Rental.Model.Profile;
using System.Collections.Generic;

namespace Brarito.Rental.Model.Profile
{
	public interface IProfileLuaView
	{
		Dictionary<string, IProfileLuaTable> Tables { get; }
	}
	public interface IProfileLuaTable
	{
		List<ILuaKeyValue> Table { get; }
		Dictionary<string, ILuaKeyValue> Data { get; }
	}
	public interface ILuaKeyValue
	{
		string Key { get; set; }
		string Value { get; set; }
	}
}
