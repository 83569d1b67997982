/*
 * Declares a recorder of analytics keyed by session id. A session is started with a type, collects
 * view names, and can be closed or disposed; callers can ask whether it exists or is open. Node,
 * element and attribute methods address a parent node by name to build a tree of named values.
 */
using System.Collections.Generic;

namespace Brarito.KioskEngine.ComponentModel
{
    public interface ISessionAnalyticsService
    {
        void Start(string sessionId, AnalyticsSessionType sessionType);
        void AddView(string sessionId, string viewName);
        void Close(string sessionId);
        void DisposeSession(string sessionId);
        bool IsOpen(string sessionId);
        bool SessionExists(string sessionId);
        void AddNode(string parentNodeName, string nodeName);
        void AddElement(string parentNodeName, string elementName, string elementValue);
        /// <summary>
        /// The dictionary overloads take name-value pairs, so several elements or attributes can be
        /// added in one call.
        /// </summary>
        void AddElements(string parentNodeName, Dictionary<string, string> elements);
        void AddAttribute(string parentNodeName, string attributeName, string attributeValue);
        void AddAttributes(string parentNodeName, Dictionary<string, string> attributes);

       
        /// <summary>
        /// Each overload from here repeats an earlier method with a trailing bufferedSessionID; one
        /// of them also takes the new node's attributes.
        /// </summary>
        void AddNode(string parentNodeName, string nodeName, string bufferedSessionID);
        void AddNode(string parentNodeName, string nodeName, Dictionary<string,string> attributes, string bufferedSessionID);
        void AddElement(string parentNodeName, string elementName, string elementValue, string bufferedSessionID);
        void AddElements(string parentNodeName, Dictionary<string, string> elements, string bufferedSessionID);
        void AddAttribute(string parentNodeName, string attributeName, string attributeValue, string bufferedSessionID);
        void AddAttributes(string parentNodeName, Dictionary<string, string> attributes, string bufferedSessionID);
    }
}
