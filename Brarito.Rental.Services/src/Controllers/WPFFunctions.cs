/*
 * Extension methods that look up a resource by key from a FrameworkElement and return it as a
 * Style or a Brush. They return null for a null element or a resource of another type. Only
 * GetStyle skips null or empty names. FindResource throws when a key is not found.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Brarito.Rental.Services.Controllers
{
    public static class WPFFunctions
    {
        public static Style GetStyle(this FrameworkElement frameworkElement, string styleName)
        {
            Style style = null;
            if (!String.IsNullOrEmpty(styleName))
            {
                object obj = frameworkElement?.FindResource(styleName);
                if (obj != null)
                {
                    style = obj as Style;
                }
            }            
            return style;
        }

        public static Brush GetBrush(this FrameworkElement frameworkElement, string brushName)
        {
            Brush brush = null;
        
            object obj = frameworkElement?.FindResource(brushName);
            if (obj != null)
            {
                brush = obj as Brush;
            }
            
            return brush;
        }
    }
}
