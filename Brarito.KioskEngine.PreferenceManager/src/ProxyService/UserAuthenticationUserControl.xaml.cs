/*
 * Provides a preference page for editing authentication test data for the proxy service. That data
 * is a live-call flag, a simulated communications-failure flag, and a list pairing user names with
 * authentication response names. LoadValues fills the response combo box from the
 * AuthenticationResponse enum and binds the page to _model. It then reads three test data
 * properties through TestDataUtility, whose read items push the values into _model. The user edits
 * the list with the Add and Delete buttons, and SaveValues writes the three values back as
 * strings. A single-slot semaphore stops a load and a save from overlapping.
 */
using Newtonsoft.Json;
using Brarito.KioskEngine.ComponentModel.KioskServices;
using Brarito.KioskEngine.PreferenceManager.KioskClientServiceClient.TestData;
using Brarito.KioskEngine.PreferenceManager.Preferences;
using Brarito.Rental.Model.KioskClientService.Authentication;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Brarito.KioskEngine.PreferenceManager.ProxyService
{
    /// <summary>
    /// Interaction logic for UserAuthenticationUserControl.xaml
    /// </summary>
    [PreferencePage(Name = "User Authentication", Path = "Kiosk Client Service/Proxy Service/User Authentication", TreeOrder = 320)]
    public partial class UserAuthenticationUserControl : UserControl, IPreferencePageHost
    {
        /// <summary>
        /// Created during the first LoadValues call. SaveValues uses it without a null check, so a
        /// save needs a load to have run first.
        /// </summary>
        private TestDataUtility _testDataUtility;

        private ProxyServiceAuthenticationResultsModel _model = new ProxyServiceAuthenticationResultsModel();

        private List<AuthenticationResponseItem> _responseItems = new List<AuthenticationResponseItem>();

        /// <summary>
        /// Each item names a test data property and holds two actions: one applies the value read,
        /// and the other resets the same model value.
        /// </summary>
        private List<TestDataReadPropertyItem> _testDataReadPropertyItems = new List<TestDataReadPropertyItem>();

        /// <summary>
        /// Initial and maximum count are both one, so LoadValues and SaveValues run one at a time
        /// even though both await across network calls.
        /// </summary>
        private SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        public UserAuthenticationUserControl()
        {
            InitializeComponent();

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Authentication.LiveCall",
                result =>
                {
                    // A true value or a null value both give true, so live calls stay on unless
                    // the stored value reads otherwise. Traced: null gives true, true gives true,
                    // and false gives false.
                    _model.LiveCall = result.GetPropertyValue<bool?>() == true || result.PropertyValue == null;
                },
                () =>
                {
                    _model.LiveCall = true;
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Authentication.SimulateCommunicationsFailure",
                result =>
                {
                    // Only a value that reads as true turns this on; null or false leaves it off.
                    _model.SimulateCommunicationsFailure = result.GetPropertyValue<bool?>() == true;

                },
                () =>
                {
                    _model.SimulateCommunicationsFailure = false;
                }));

            _testDataReadPropertyItems.Add(new TestDataReadPropertyItem("Authentication.UserAuthenticationResponses",
                result =>
                {
                    // Reset before parsing, so an empty property, or JSON that throws in the empty
                    // catch below, leaves an empty list rather than the earlier one.
                    _model.UserAuthenticationResponses = new UserAuthenticationResponseCollection();

                    var propertyStringResponse = result.GetPropertyValue<string>();
                    if (!string.IsNullOrEmpty(propertyStringResponse))
                    {
                        try
                        {
                            _model.UserAuthenticationResponses = JsonConvert.DeserializeObject<UserAuthenticationResponseCollection>(propertyStringResponse);
                        }
                        catch
                        {
                        }
                    }
                },
                () =>
                {
                    _model.UserAuthenticationResponses = new UserAuthenticationResponseCollection();
                }));
        }

        private void InitializeTestDataUtility()
        {
            _testDataUtility = new TestDataUtility()
            {
                CategoryName = "ProxyServiceAuthentication"
            };
            // The error text goes to the page header and stays there, because LoadValues clears
            // the header only after a successful read.
            _testDataUtility.UpdateUIErrorMessage = errorMessage =>
                {
                    PreferencePageHeaderUserControl.SetStatusText(errorMessage);
                };
        }

        /// <summary>
        /// Stores the bound page values as dependency properties. Every accessor goes through
        /// Dispatcher.Invoke, so the read actions and SaveValues can use them after an await on any
        /// thread, and the work runs on the thread that created the model.
        /// </summary>
        public class ProxyServiceAuthenticationResultsModel : DependencyObject
        {
            public static readonly DependencyProperty LiveCallProperty =
                DependencyProperty.Register("LiveCall", typeof(bool), typeof(ProxyServiceAuthenticationResultsModel), new FrameworkPropertyMetadata(false));

            public bool LiveCall
            {
                get
                {
                    return Dispatcher.Invoke<bool>(() =>
                    {
                        return (bool)GetValue(LiveCallProperty);
                    });
                }
                set
                {
                    Dispatcher.Invoke(() =>
                    {
                        SetValue(LiveCallProperty, value);
                    });
                }
            }

            public static readonly DependencyProperty SimulateCommunicationsFailureProperty =
                DependencyProperty.Register("SimulateCommunicationsFailure", typeof(bool), typeof(ProxyServiceAuthenticationResultsModel), new FrameworkPropertyMetadata(false));

            public bool SimulateCommunicationsFailure
            {
                get
                {
                    return Dispatcher.Invoke<bool>(() =>
                    {
                        return (bool)GetValue(SimulateCommunicationsFailureProperty);
                    });
                }
                set
                {
                    Dispatcher.Invoke(() =>
                    {
                        SetValue(SimulateCommunicationsFailureProperty, value);
                    });
                }
            }


            /// <summary>
            /// Defaults to null; only the read actions assign a collection, and AddButton_Click
            /// adds to whichever instance is current.
            /// </summary>
            public static readonly DependencyProperty UserAuthenticationResponsesProperty =
                DependencyProperty.Register("UserAuthenticationResponses", typeof(UserAuthenticationResponseCollection), typeof(ProxyServiceAuthenticationResultsModel), new FrameworkPropertyMetadata(null));

            public UserAuthenticationResponseCollection UserAuthenticationResponses
            {
                get
                {
                    return Dispatcher.Invoke<UserAuthenticationResponseCollection>(() =>
                    {
                        return (UserAuthenticationResponseCollection)GetValue(UserAuthenticationResponsesProperty);
                    });
                }
                set
                {
                    Dispatcher.Invoke(() =>
                    {
                        SetValue(UserAuthenticationResponsesProperty, value);
                    });
                }
            }
        }

        public class AuthenticationResponseItem
        {
            public string Code { get; set; }
            public string ResponseName { get; set; }

            /// <summary>
            /// Gives the text shown in the combo box. For example, name Foo with code 12 shows as
            /// "Foo 12", and a value with no code ends in a trailing space.
            /// </summary>
            public override string ToString()
            {
                return this.ResponseName + " " + this.Code;
            }
        }

        public class UserAuthenticationResponseCollection : ObservableCollection<UserAuthenticationResponse>
        {
        }

        public class UserAuthenticationResponse
        {
            public string UserName { get; set; }
            public string AuthenticationResponse { get; set; }
        }

        /// <summary>
        /// Adds one item per AuthenticationResponse value to both _responseItems and the combo box.
        /// </summary>
        private bool PopulateComboBoxes()
        {
            foreach (var item in Enum.GetValues(typeof(AuthenticationResponse)))
            {
                var enumType = typeof(AuthenticationResponse);
                // GetMember looks members up by name; the DeclaringType filter keeps the enum's
                // own field, whose ResponseCodeAttribute, if present, supplies the code.
                var customAttributes = enumType.GetMember(item.ToString()).FirstOrDefault(m => m.DeclaringType == enumType)
                    .GetCustomAttributes(typeof(ResponseCodeAttribute), false);

                var Response = item.ToString();
                // A value without the attribute gets a null Code.
                var Code = (customAttributes.Count() > 0) ? (customAttributes[0] as ResponseCodeAttribute)?.Name : null;

                var authenticationResponseItem = new AuthenticationResponseItem()
                {
                    Code = Code,
                    ResponseName = Response
                };

                this._responseItems.Add(authenticationResponseItem);
                ResponseComboBox.Items.Add(authenticationResponseItem);
            }

            return true;
        }

        /// <summary>
        /// Declared async void, so callers can't await it or observe its exceptions; the semaphore
        /// still orders it against SaveValues.
        /// </summary>
        public async void LoadValues(IPreferencePage preferencePage)
        {
            await semaphoreSlim.WaitAsync();

            try
            {
                PreferencePageHeaderUserControl.SetStatusText("Loading...");

                if (_testDataUtility == null)
                {
                    InitializeTestDataUtility();
                }

                if (PopulateComboBoxes())
                {
                    // Reset before reading so the status below is cleared only when this read
                    // succeeds, not because an earlier read did.
                    _testDataUtility.ReadDataSucceeded = false;
                    // Bound before the read, so the controls reflect values as the read actions
                    // set them.
                    DataContext = _model;

                    await _testDataUtility.ReadKCSTestDataProperties(_testDataReadPropertyItems);
                    // Applies each item's actions to the results just read, which fills _model.
                    _testDataUtility.ProcessReadActions(_testDataReadPropertyItems);

                    if (_testDataUtility.ReadDataSucceeded)
                    {
                        PreferencePageHeaderUserControl.SetStatusText(null);
                    }
                }
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }

        public async Task<bool> SaveValues(IPreferencePage preferencePage)
        {
            await semaphoreSlim.WaitAsync();

            try
            {
                PreferencePageHeaderUserControl.SetStatusText("Saving...");

                // bool.ToString writes "True" or "False". The list goes out as JSON with UserName
                // and AuthenticationResponse per entry, the same shape the read action
                // deserializes.
                await _testDataUtility.WriteKCSTestDataProperty("Authentication.LiveCall", _model.LiveCall.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("Authentication.SimulateCommunicationsFailure", _model.SimulateCommunicationsFailure.ToString());
                await _testDataUtility.WriteKCSTestDataProperty("Authentication.UserAuthenticationResponses", JsonConvert.SerializeObject(_model.UserAuthenticationResponses));

                // The "Saving..." status is not cleared here.
                return true;

            }
            finally
            {
                semaphoreSlim.Release();
            }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            var responseItem = ResponseComboBox.SelectedItem as AuthenticationResponseItem;
            if(!string.IsNullOrEmpty(UserNameTextBox.Text) && responseItem != null)
            {
                // Stores the enum name, not the response code, so the saved JSON carries names.
                this._model.UserAuthenticationResponses.Add(new UserAuthenticationResponse()
                {
                    UserName = UserNameTextBox.Text,
                    AuthenticationResponse = responseItem.ResponseName
                });

                // The inputs are cleared only after a successful add, so an entry that was
                // rejected stays on screen for the user to correct.
                UserNameTextBox.Text = null;
                ResponseComboBox.SelectedItem = null;
            }
            else
            {
                MessageBox.Show("Enter a User Name and select a Response to add a User to the list.");
            }
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            var userAuthenticationResponse = UserAuthenticationResponsesGrid.SelectedItem as UserAuthenticationResponse;
            if(userAuthenticationResponse != null)
            {
                // Removes the grid's selected object by reference from the bound collection;
                // because it is an ObservableCollection, the grid updates.
                this._model.UserAuthenticationResponses.Remove(userAuthenticationResponse);
            }
            else
            {
                MessageBox.Show("Select a user from the list to delete.");
            }
        }
    }
}
