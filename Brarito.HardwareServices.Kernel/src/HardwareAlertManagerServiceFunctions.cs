/*
 * Exposes static methods, registered under kernel function names, that forward alert sending and
 * result formatting to the hardware alert manager service. The service is looked up from the
 * service locator on every call. When no such service is registered, the send methods do nothing
 * and the format methods return null. FormatJobResult first converts a Lua table into a
 * HardwareResult by reading its code, deck, slot, item_id and message keys, then hands that object
 * to the service.
 */
using Brarito.Core;
using Brarito.HardwareServices.Proxy.ComponentModel;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Lua;
using System;

namespace Brarito.HardwareServices.Kernel
{
	public class HardwareAlertManagerServiceFunctions
	{
		[KernelFunction(Name = "kernel.hardware_alert_manager_send_alert_job")]
		public static void SendAlertJob(string alertType, string source, string description, string jobId, string subType)
		{
			ServiceLocator.Instance.GetService<IHardwareAlertManagerService>()?.SendJobAlert(alertType, source, description, jobId, subType);
		}

		[KernelFunction(Name = "kernel.hardware_alert_manager_send_alert")]
		public static void SendAlert(string alertType, string source, string description, string jobResults, string jobErrors, string subType)
		{
			ServiceLocator.Instance.GetService<IHardwareAlertManagerService>()?.SendAlert(alertType, source, description, jobResults, jobErrors, subType);
		}

		[KernelFunction(Name = "kernel.hardware_alert_manager_send_alert2")]
		public static void SendAlert2(string typeOfSync, string jobId)
		{
			ServiceLocator.Instance.GetService<IHardwareAlertManagerService>()?.SendAlert2(typeOfSync, jobId);
		}

		[KernelFunction(Name = "kernel.hardware_alert_manager_format_job_result")]
		public static string FormatJobResult(LuaTable jobResult)
		{
			string functionResult = null;

			IHardwareResult hardwareResult = GetHardwareResultFromLuaTable(jobResult);
			// The converted result is null only when the incoming table was null, so a null table
			// returns null without consulting the service.
			if (hardwareResult != null)
			{
				var hardwareAlertManagerService = ServiceLocator.Instance.GetService<IHardwareAlertManagerService>();
				if (hardwareAlertManagerService != null)
				{
					functionResult = hardwareAlertManagerService.FormatJobResult(hardwareResult);
				}
			}

			return functionResult;
		}

		[KernelFunction(Name = "kernel.hardware_alert_manager_format_errors")]
		public static string FormatErrors(string jobId)
		{
			return ServiceLocator.Instance.GetService<IHardwareAlertManagerService>()?.FormatErrors(jobId);
		}

		private static IHardwareResult GetHardwareResultFromLuaTable(LuaTable jobResult)
		{
			HardwareResult hardwareResult = null;

			// A null table is logged and yields null; a table with missing keys still yields an
			// object whose absent strings stay null and absent integers stay 0.
			if (jobResult != null)
			{
				hardwareResult = new HardwareResult();

				hardwareResult.Code = GetLuaTableStringValue(jobResult, "code");

				// Deck and Slot are assigned only when parsing succeeds, so for example a value
				// whose text is "3.5" leaves the default 0.
				if (GetIntegerValue(jobResult, "deck", out var deck))
				{
					hardwareResult.Deck = deck;
				}

				if (GetIntegerValue(jobResult, "slot", out var slot))
				{
					hardwareResult.Slot = slot;
				}

				hardwareResult.ItemID = GetLuaTableStringValue(jobResult, "item_id");
				hardwareResult.Message = GetLuaTableStringValue(jobResult, "message");
			}
			else
			{
				LogHelper.Instance.Log("Error in GetHardwareResultFromLuaTable.  LuaTable JobResult is null", Array.Empty<object>());
			}

			return hardwareResult;
		}

		private static string GetLuaTableStringValue(LuaTable luaTable, string propertyName)
		{
			string value = null;
			// A missing key reads as null, while any non-null value is turned into its text form,
			// so a number becomes a string.
			if (luaTable != null && luaTable[propertyName] != null)
			{
				value = luaTable[propertyName].ToString();

			}

			return value;
		}

		private static bool GetIntegerValue(LuaTable luaTable, string propertyName, out int value)
		{
			bool success = false;
			// The out value is 0 whenever the method returns false, whether the table is null, the
			// key is missing or the text is not an integer.
			value = 0;

			if (luaTable != null)
			{
				object luaObject = luaTable[propertyName];
				if (luaObject != null && int.TryParse(luaObject.ToString(), out var result))
				{
					value = result;
					success = true;
				}
			}

			return success;
		}
	}
}
