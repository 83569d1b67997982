/*
 * Code-behind for a single-column offer detail view that only loads its XAML layout, with no logic
 * of its own.
 */
using System.Windows.Controls;

namespace Brarito.Rental.UI.Controls
{
    public partial class StarzOfferDetailSingleColumnUserControl : UserControl
    {
        #region Constructors

        public StarzOfferDetailSingleColumnUserControl()
        {
            InitializeComponent();
        }

        #endregion
    }
}
