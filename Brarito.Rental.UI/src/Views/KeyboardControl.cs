/*
 * Base class for keyboard views: a derived view records its key control and text field through
 * InitKeyboardUserControl after InitializeComponent, and its continue handler calls
 * ContinueTouched, which runs the keyboard logic's continue step before reporting the hit.
 */
using System.Collections.Generic;
using System.Windows;
using Brarito.Rental.UI.Controls;
using Brarito.Rental.UI.Models;

namespace Brarito.Rental.UI.Views
{
    /// <summary>
    /// A keyboard view: its keys, the field showing the typed text, and the keyboard model in its
    /// DataContext.
    /// </summary>
    public class KeyboardControl : TextToSpeechUserControl
    {
        public KeyboardMode KeyboardMode { get; set; }

        /// <summary>
        /// Null until InitKeyboardUserControl runs; only that method sets this and TextElement.
        /// </summary>
        protected KeyboardUserControl KeyboardUserControl { get; private set; }

        protected FrameworkElement TextElement { get; private set; }

        protected void InitKeyboardUserControl(KeyboardUserControl keyboardUserControl, FrameworkElement textElement)
        {
            KeyboardUserControl = keyboardUserControl;
            TextElement = textElement;
        }

        /// <summary>
        /// Depth first and lazy: a match is yielded before its own descendants, and children that
        /// are not DependencyObjects, such as plain string content, are skipped. On a Grid holding
        /// a Button whose content is a TextBlock, asking for FrameworkElement yields the Button,
        /// then the TextBlock.
        /// </summary>
        protected static IEnumerable<T> FindLogicalChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            foreach (var child in LogicalTreeHelper.GetChildren(parent))
            {
                if (child is DependencyObject dependencyObject)
                {
                    if (dependencyObject is T match)
                    {
                        yield return match;
                    }
                    foreach (var descendant in FindLogicalChildren<T>(dependencyObject))
                    {
                        yield return descendant;
                    }
                }
            }
        }

        protected void KeyTouched()
        {
            HandleWPFHit();
        }

        /// <summary>
        /// If the DataContext is not a KeyboardModel or has no Logic, the continue step is skipped
        /// but the hit is still reported.
        /// </summary>
        protected void ContinueTouched()
        {
            (DataContext as KeyboardModel)?.Logic?.ContinueButtonExecute();
            HandleWPFHit();
        }
    }
}
