/*
 * Builds the product tiles of browse grids. DisplayProductUserControl makes a uniformly stretched
 * Image bound to the Image property of its DataContext, and every derived tile class adds no
 * members, so each one shows just that box art.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace Brarito.Rental.UI.Controls
{
    /// <summary>
    /// A product tile of a browse grid: the box art (Image) of the DisplayProductModel in its
    /// DataContext.
    /// </summary>
    public class DisplayProductUserControl : UserControl
    {
        public DisplayProductUserControl()
        {
            var image = new Image { Stretch = Stretch.Uniform };
            // The binding names no source, so it resolves against whatever DataContext the grid
            // hands the tile; a context without Image leaves the tile empty.
            image.SetBinding(Image.SourceProperty, "Image");
            Content = image;
        }
    }

    public class DisplayProductBrowseUserControl : DisplayProductUserControl
    {
    }

    public class DisplayProductAToZUserControl : DisplayProductUserControl
    {
    }

    public class DisplayProductWithPriceBrowseUserControl : DisplayProductUserControl
    {
    }

    public class DisplayProductWithTextFooterUserControl : DisplayProductUserControl
    {
    }

    public class DisplayProductWithCommandsUserControl : DisplayProductUserControl
    {
    }

    public class TitleDetailDisplayProductWithMoreLikeThisUserControl : DisplayProductUserControl
    {
    }
}
