/*
 * Holds the title, button text, two display collections and timeout for a collection message
 * dialog, and passes the dialog's outcomes on to whoever subscribed. A view calls one Process
 * method when the user cancels, asks to see all collections, picks a collection, or the timer runs
 * out. Each method invokes its delegate or event only when something is attached, so a missing
 * handler is skipped silently.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Brarito.Rental.Model.Browse;

namespace Brarito.Rental.UI.Models
{
    public class CollectionMessageModel
    {
        public Action OnCancelDialog;
        public Action OnTimeOut;
        public Action OnSeeAllCollections;
        public event BrowseItemModelEvent OnCollectionSelected;

        public string Title { get; set; }
        public string SeeAllCollectionsButtonText { get; set; }
        public DisplayCollectionModel DisplayCollectionModel1 { get; set; }
        public DisplayCollectionModel DisplayCollectionModel2 { get; set; }
        /// <summary>
        /// Read by the view as milliseconds; zero means no timer is started.
        /// </summary>
        public int TimeOut { get; set; }

        public void PrcoessCancelDialog()
        {
            if (OnCancelDialog != null)
            {
                OnCancelDialog();
            }
        }
        public void ProcessSeeAllCollections()
        {
            if (OnSeeAllCollections != null)
            {
                OnSeeAllCollections();
            }
        }
        public void ProcessCollectionSelected(IBrowseItemModel browseItemModel, object parameter)
        {
            if (OnCollectionSelected != null)
            {
                OnCollectionSelected(browseItemModel, parameter);
            }
        }

        public void ProcessTimeOut()
        {
            if (OnTimeOut != null)
            {
                OnTimeOut();
            }
        }
    }
    /// <summary>
    /// Adds a caption and three images to a browse item so it can fill DisplayCollectionModel1 or
    /// DisplayCollectionModel2.
    /// </summary>
    public class DisplayCollectionModel : BrowseItemModel
    {
        public string Text { get; set; }
        public BitmapImage TopImage { get; set; }
        public BitmapImage MiddleImage { get; set; }
        public BitmapImage BottomImage { get; set; }
    }

}
