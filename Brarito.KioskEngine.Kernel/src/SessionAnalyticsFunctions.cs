/*
 * Registers the kernel.analytics* script functions. Every body is empty except
 * AnalyticsSessionExists, which returns false for any id. Calls therefore succeed without
 * recording anything, and no argument is read, stored or validated.
 */
using Brarito.KioskEngine.ComponentModel;
using Brarito.KioskEngine.ComponentModel.Exceptions;
using Brarito.Lua;

namespace Brarito.KioskEngine.Kernel
{
    internal static class SessionAnalyticsFunctions
    {
        [KernelFunction(Name = "kernel.analyticssessionexists")]
        internal static bool AnalyticsSessionExists(string sessionId)
        {
            // Because this is false for every id, script code that checks for a session before
            // adding to it always takes the no-session branch.
            return false;
        }

        [KernelFunction(Name = "kernel.analyticsaddview")]
        internal static void AnalyticsAddView(string sessionId, string viewName)
        {
        }

        [KernelFunction(Name = "kernel.analyticsclose")]
        internal static void AnalyticsClose(string sessionId, string isSessionAbandoned)
        {
        }

        [KernelFunction(Name = "kernel.analyticsdisposesession")]
        internal static void AnalyticsDisposeSession(string sessionId)
        {
        }

        [KernelFunction(Name = "kernel.analyticsaddnode")]
        internal static void AnalyticsAddNode(string parentNodeName, string nodeName, string sessionId)
        {
        }

        /// <summary>
        /// Shares the C# name AnalyticsAddNode with the method above but is registered under its
        /// own kernel name. Scripts choose between the two variants by name, not by argument count.
        /// </summary>
        [KernelFunction(Name = "kernel.analyticsaddnodewithattributes")]
        internal static void AnalyticsAddNode(string parentNodeName, string nodeName, LuaTable table, string sessionId)
        {
        }

        [KernelFunction(Name = "kernel.analyticsaddelement")]
        internal static void AnalyticsAddElement(string parentNodeName, string elementName, string elementValue, string sessionId)
        {
        }

        /// <summary>
        /// The table-taking variants, for elements here and for attributes further down, ignore
        /// their LuaTable just as the single-value variants ignore their strings.
        /// </summary>
        [KernelFunction(Name = "kernel.analyticsaddelements")]
        internal static void AnalyticsAddElements(string parentNodeName, LuaTable table, string sessionId)
        {
        }

        [KernelFunction(Name = "kernel.analyticsaddorupdateelement")]
        internal static void AnalyticsAddOrUpdateElement(string parentNodeName, string elementName, string elementValue, string sessionId)
        {
        }

        /// <summary>
        /// The customer profile, account and transaction values are discarded, like every other
        /// argument in this class.
        /// </summary>
        [KernelFunction(Name = "kernel.analyticsaddauthtransactionInfo")]
        internal static void AnalyticsAddAuthTransactionInfo(string customerProfileNumber, string accountNumber, string transactionId, string sessionId)
        {
        }

        [KernelFunction(Name = "kernel.analyticsremoveelement")]
        internal static void AnalyticsRemoveElement(string parentNodeName, string elementName, string sessionId)
        {
        }

        [KernelFunction(Name = "kernel.analyticsaddattribute")]
        internal static void AnalyticsAddAttribute(string parentNodeName, string attributeName, string attributeValue, string sessionId)
        {
        }

        [KernelFunction(Name = "kernel.analyticsaddattributes")]
        internal static void AnalyticsAddAttributes(string parentNodeName, LuaTable table, string sessionId)
        {
        }
        /// <summary>
        /// The two view-event functions differ only in that the second one also takes a session id.
        /// Neither uses its arguments.
        /// </summary>
        [KernelFunction(Name = "kernel.analyticsaddviewevent")]
        internal static void AnalyticsAddViewEvent(string subItemType, string subItemValue)
        {
        }

        [KernelFunction(Name = "kernel.analyticsaddviewevent2")]
        internal static void AnalyticsAddViewEvent2(string subItemType, string subItemValue, string sessionId)
        {
        }
    }
}
