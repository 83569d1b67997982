/*
 * Code-behind for a user control that styles its select button from the current theme once it is
 * built. Whenever the control resizes, it keeps that button pill-shaped and scales its text to the
 * button's height. It hides the main grid unless the data context is a DisplayCollectionModel.
 */
using Brarito.Controls;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.UI.Models;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Brarito.Rental.UI.Controls
{
    public partial class DisplayCollectionUserControl : UserControl
    {
        #region Constructors

        public DisplayCollectionUserControl()
        {
            InitializeComponent();

            ApplyTheme();
        }

        #endregion

        #region Software Theme Update Methods

        /// <summary>
        /// Apply the current theme to the UserControl.
        /// </summary>
        private void ApplyTheme()
        {
            var theme = ServiceLocator.Instance.GetService<IThemeService>()?.CurrentTheme;
            // With no theme service or current theme, the button keeps its XAML styling.
            if (theme == null)
                return;

            theme.SetStyle(SelectButton);
        }

        #endregion

        #region RoundedButton Methods

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            {
                if (SelectButton != null)
                {
                    // Half the height gives fully rounded ends: a height of 60 gives a radius of
                    // 30.
                    SelectButton.CornerRadius = SelectButton.ActualHeight / 2;
                }

                if (SelectButtonText != null)
                {
                    // Text is 37% of the button height (60 gives 22.2); Math.Max keeps it at least
                    // 1 while the height is still 0 before layout.
                    SelectButtonText.FontSize = Math.Max(1, SelectButton.ActualHeight * 0.37);
                }
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var model = this.DataContext as DisplayCollectionModel;
            MainGrid.Visibility = model == null ? Visibility.Collapsed : Visibility.Visible;
        }

        #endregion
    }
}
