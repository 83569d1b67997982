/*
 * A header bar for preference pages that shows a title, status text and refresh, save and pop-out
 * buttons. When loaded, it walks up the logical tree to the nearest ancestor whose type carries
 * PreferencePageAttribute and takes that attribute's Name as the title. It also finds the nearest
 * such ancestor that implements IPreferencePageHost and keeps it for the buttons. Refresh and save
 * forward to that host's LoadValues and SaveValues, and pop-out hides its own button and passes
 * the command upward. The property wrappers go through the dispatcher, so pages may set them from
 * any thread.
 */
using Brarito.KioskEngine.PreferenceManager.Preferences;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Brarito.KioskEngine.PreferenceManager.Controls
{
    /// <summary>
    /// Interaction logic for PreferencePageHeaderUserControl.xaml
    /// </summary>
    public partial class PreferencePageHeaderUserControl : UserControl
    {
        #region Public Dependency Properties     

        /// <summary>
        /// Every property below is flagged AffectsRender, so a change requests a new render pass;
        /// code reads and writes them through the dispatcher wrappers further down.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundColorProperty = DependencyProperty.Register("HeaderBackgroundColor",
            typeof(Brush),
            typeof(PreferencePageHeaderUserControl),
            new FrameworkPropertyMetadata
            {
                AffectsRender = true
            });

        public static readonly DependencyProperty HeaderTitleProperty = DependencyProperty.Register("HeaderTitle",
            typeof(string),
            typeof(PreferencePageHeaderUserControl),
            new FrameworkPropertyMetadata
            {
                AffectsRender = true
            });

        /// <summary>
        /// By default the refresh and pop-out buttons start visible and save starts collapsed, so a
        /// page must show the save button itself.
        /// </summary>
        public static readonly DependencyProperty RefreshButtonVisibiltyProperty = DependencyProperty.Register("RefreshButtonVisibilty",
            typeof(Visibility),
            typeof(PreferencePageHeaderUserControl),
            new FrameworkPropertyMetadata(Visibility.Visible)
            {
                AffectsRender = true
            });

        public static readonly DependencyProperty SaveButtonVisibiltyProperty = DependencyProperty.Register("SaveButtonVisibilty",
            typeof(Visibility),
            typeof(PreferencePageHeaderUserControl),
            new FrameworkPropertyMetadata(Visibility.Collapsed)
            {
                AffectsRender = true
            });

        public static readonly DependencyProperty PopOutButtonVisibiltyProperty = DependencyProperty.Register("PopOutButtonVisibilty",
            typeof(Visibility),
            typeof(PreferencePageHeaderUserControl),
            new FrameworkPropertyMetadata(Visibility.Visible)
            {
                AffectsRender = true
            });

        #endregion

        #region Private Members

        /// <summary>
        /// Resolved in UserControl_Loaded; it stays null before loading or when no attributed
        /// ancestor implements the interface, and then the refresh and save buttons do nothing.
        /// </summary>
        private IPreferencePageHost _preferencePageHost;

        #endregion

        #region Public Constructors

        public PreferencePageHeaderUserControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the status line on the UI thread (no text clears it); the task ends once it is shown.
        /// </summary>
        public System.Threading.Tasks.Task SetStatusText(string value = null)
        {
            return Dispatcher.InvokeAsync(() => StatusText.Text = value).Task;
        }

        /// <summary>
        /// Writes StatusText directly rather than through the dispatcher, so it must be called on
        /// the UI thread; a null response leaves the current text unchanged.
        /// </summary>
        public void SetStatusText<T>(Brarito.Rental.Services.App.APIResponse<T> response)
        {
            if (response != null)
            {
                string responseErrors = null;

                if(response.Errors != null && response.Errors.Count > 0)
                {
                    // For two errors with codes 5 and 7 this yields "Errors: Code: 5, Message:
                    // ..., Code: 7, Message: ..."; with no errors the string stays null and adds
                    // nothing.
                    responseErrors = "Errors: " + string.Join(", ", response.Errors?.Select(x => $"Code: {x.Code}, Message: {x.Message}")?.ToArray());
                }

                // A successful response clears the line; any other response shows the status code
                // as a number, then in its text form, then the error list.
                StatusText.Text = response?.IsSuccessStatusCode == true ? string.Empty : $"Status code: {(int)response.StatusCode} {response.StatusCode} {responseErrors}";
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Each wrapper runs GetValue or SetValue through Dispatcher.Invoke, which blocks a
        /// worker-thread caller until the UI thread has done the work, and runs inline when already
        /// on the UI thread.
        /// </summary>
        public Brush HeaderBackgroundColor
        {
            get
            {
                return Dispatcher.Invoke(() =>
                {
                    return (Brush)GetValue(HeaderBackgroundColorProperty);
                });
            }

            set
            {
                Dispatcher.Invoke(() => SetValue(HeaderBackgroundColorProperty, value));
            }
        }

        public string HeaderTitle
        {
            get
            {
                return Dispatcher.Invoke(() =>
                {
                    return (string)GetValue(HeaderTitleProperty);
                });
            }

            set
            {
                Dispatcher.Invoke(() => SetValue(HeaderTitleProperty, value));
            }
        }

        public Visibility RefreshButtonVisibilty
        {
            get
            {
                return Dispatcher.Invoke(() =>
                {
                    return (Visibility)GetValue(RefreshButtonVisibiltyProperty);
                });
            }

            set
            {
                Dispatcher.Invoke(() => SetValue(RefreshButtonVisibiltyProperty, value));
            }
        }

        public Visibility PopOutButtonVisibilty
        {
            get
            {
                return Dispatcher.Invoke(() =>
                {
                    return (Visibility)GetValue(PopOutButtonVisibiltyProperty);
                });
            }

            set
            {
                Dispatcher.Invoke(() => SetValue(PopOutButtonVisibiltyProperty, value));
            }
        }

        public Visibility SaveButtonVisibilty
        {
            get
            {
                return Dispatcher.Invoke(() =>
                {
                    return (Visibility)GetValue(SaveButtonVisibiltyProperty);
                });
            }

            set
            {
                Dispatcher.Invoke(() => SetValue(SaveButtonVisibiltyProperty, value));
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Starts at the direct parent, not at this control, and returns the Name of the first
        /// ancestor whose type carries the attribute, or null if there is none.
        /// Attribute.GetCustomAttribute throws AmbiguousMatchException when a type carries more
        /// than one such attribute.
        /// </summary>
        private string GetHeaderTitleFromParent()
        {
            string name = null;

            FrameworkElement frameworkElement = Parent as FrameworkElement;
            while (frameworkElement != null)
            {
                PreferencePageAttribute preferencePageAttribute = System.Attribute.GetCustomAttribute(frameworkElement.GetType(), typeof(PreferencePageAttribute)) as PreferencePageAttribute;

                if (preferencePageAttribute != null)
                {
                    name = preferencePageAttribute.Name;
                    break;
                }

                frameworkElement = frameworkElement.Parent as FrameworkElement;
            }

            return name;
        }

        /// <summary>
        /// Unlike the title lookup, this walk passes over an attributed ancestor that does not
        /// implement IPreferencePageHost and keeps climbing.
        /// </summary>
        private IPreferencePageHost GetPreferencePageHostFromParent()
        {
            IPreferencePageHost preferencePageHost = null;

            FrameworkElement frameworkElement = Parent as FrameworkElement;
            while (frameworkElement != null)
            {
                PreferencePageAttribute preferencePageAttribute = System.Attribute.GetCustomAttribute(frameworkElement.GetType(), typeof(PreferencePageAttribute)) as PreferencePageAttribute;

                if (preferencePageAttribute != null)
                {
                    preferencePageHost = frameworkElement as IPreferencePageHost;

                    if(preferencePageHost != null)
                    {
                        break;
                    }                    
                }

                frameworkElement = frameworkElement.Parent as FrameworkElement;
            }

            return preferencePageHost;
        }

        /// <summary>
        /// Loaded can fire again when the control is re-added to a tree, so both lookups run again;
        /// setting HeaderTitle here replaces any title assigned in markup, even with null.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            HeaderTitle = GetHeaderTitleFromParent();

            _preferencePageHost = GetPreferencePageHostFromParent();
        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            // Both buttons pass a null page, so hosts must accept null.
            _preferencePageHost?.LoadValues(null);
        }

        private void PopOutCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The button is hidden before the command goes onward, with the clicked sender as
            // parameter and the parent as target; a parent that is not an IInputElement gives a
            // null target.
            PopOutButtonVisibilty = Visibility.Collapsed;

            PreferenceManagerCommands.PopOutCommand.Execute(sender, Parent as IInputElement);
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            _preferencePageHost?.SaveValues(null);
        }

        #endregion
    }
}
