/*
 * Code-behind for a two-column offer detail view that only loads its XAML layout, with no logic of
 * its own.
 */
using System.Windows.Controls;

namespace Brarito.Rental.UI.Controls
{
    public partial class StarzOfferDetailTwoColumnsUserControl : UserControl
    {
        #region Constructors

        public StarzOfferDetailTwoColumnsUserControl()
        {
            InitializeComponent();
        }

        #endregion
    }
}
