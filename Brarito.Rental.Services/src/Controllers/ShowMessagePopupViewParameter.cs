/*
 * Carries the settings for a message popup as one immutable object: title, message and two-button
 * text, style names, a timeout with its callback, button callbacks, an optional embedded control,
 * border and margin layout values, and analytics naming. Every value is set once in the
 * constructor and exposed through get-only properties, so a popup's settings can't change after
 * they are passed in.
 */
using Brarito.KioskEngine.ComponentModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
namespace Brarito.Rental.Services.Controllers
{
    public class ShowMessagePopupViewParameter : IViewAnalyticsName
    {
        /// <summary>
        /// Each argument is copied straight into its property, with no checks or defaults, so null
        /// strings, actions or controls are kept as given. Only the last four parameters are
        /// optional.
        /// </summary>
        public ShowMessagePopupViewParameter(string titleText, string titleStyle, 
            string messageText, string messageStyle, string button1Text, 
            string button1TextStyle, string button1Style, string button2Text, 
            string button2TextStyle, string button2Style, string buttonGridStyle, 
            string innerGridStyle, string floatingButtonGridStyle, 
            string messageDockPanelStyle, int timeout, Action button1Action, 
            Action button2Action, Action timeOutAction, string actorTag, 
            UserControl contentUserControl, string borderBrushColor, Thickness mainGridMargin, 
            List<string> analyticsContextList = null, string viewName = null, Visibility buttonGridSeparatorLineVisibility = Visibility.Collapsed, bool isAutoSized = false)
        {
            TitleText = titleText;
            TitleStyle = titleStyle;
            MessageText = messageText;
            MessageStyle = messageStyle;
            Button1Text = button1Text;
            Button1TextStyle = button1TextStyle;
            Button1Style = button1Style;
            Button2Text = button2Text;
            Button2TextStyle = button2TextStyle;
            Button2Style = button2Style;
            ButtonGridStyle = buttonGridStyle;
            InnerGridStyle = innerGridStyle;
            FloatingButtonGridStyle = floatingButtonGridStyle;
            MessageDockPanelStyle = messageDockPanelStyle;
            Timeout = timeout;
            Button1Action = button1Action;
            Button2Action = button2Action;
            TimeOutAction = timeOutAction;
            ActorTag = actorTag;
            ContentUserControl = contentUserControl;
            BorderBrushColor = borderBrushColor;
            MainGridMargin = mainGridMargin;
            // The viewName argument becomes ViewAnalyticsName, so a caller that leaves it out gets
            // a null analytics name.
            ViewAnalyticsName = viewName;
            AnalyticsContextList = analyticsContextList;
            ButtonGridSeparatorLineVisibility = buttonGridSeparatorLineVisibility;
            IsAutoSized = isAutoSized;
        }
        #region " IViewAnalyticsName "
        /// <summary>
        /// These two properties satisfy IViewAnalyticsName, and both are null unless the caller
        /// supplies them.
        /// </summary>
        public List<string> AnalyticsContextList { get; }
        public string ViewAnalyticsName { get; }
        #endregion
        public string TitleText { get; }
        public string TitleStyle { get; }
        public string MessageText { get; }
        public string MessageStyle { get; }
        public string Button1Text { get; }
        public string Button1TextStyle { get; }
        public string Button1Style { get; }
        public string Button2Text { get; }
        public string Button2TextStyle { get; }
        public string Button2Style { get; }
        public string ButtonGridStyle { get; }
        public string InnerGridStyle { get; }
        public string FloatingButtonGridStyle { get; }
        public string MessageDockPanelStyle { get; }
        /// <summary>
        /// Timeout is kept together with TimeOutAction, which is the action stored for when that
        /// timeout passes.
        /// </summary>
        public int Timeout { get; }
        public Action Button1Action { get; }
        public Action Button2Action { get; }
        public Action TimeOutAction { get; }
        public string ActorTag { get; }
        public UserControl ContentUserControl { get; }
        public string BorderBrushColor { get; }
        public Thickness MainGridMargin { get; }
        /// <summary>
        /// This defaults to Collapsed, so the separator line between buttons is hidden unless a
        /// caller asks for it.
        /// </summary>
        public Visibility ButtonGridSeparatorLineVisibility { get; }
        /// <summary>
        /// This defaults to false unless a caller sets it.
        /// </summary>
        public bool IsAutoSized { get; }
    }
}
