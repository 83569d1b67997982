/*
 * Reads a set of test-data properties for one category through the kiosk client service, runs each
 * item's success or failure callback, and writes single values back, reporting errors through the
 * UpdateUIErrorMessage callback. ReadKCSTestDataProperties must run before ProcessReadActions,
 * because the latter acts on the ReadResult each item received during the read. The read also sets
 * ReadDataSucceeded, which decides whether WriteKCSTestDataProperty contacts the service.
 * CategoryName should be set first, since both reading and writing pass it to the service.
 */
using Brarito.Core;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskClientService.TestData;
using System;
using System.Collections.Generic;
using System.Text;

namespace Brarito.Rental.UI.Controls.PreferencePages
{
    public class PreferencePageUtility
    {
        /// <summary>
        /// Starts false, so a write attempted before any read is refused; a null list passed to the
        /// read leaves it unchanged.
        /// </summary>
        public bool ReadDataSucceeded { get; set; }
        public string CategoryName { get; set; }
        public Action<String> UpdateUIErrorMessage { get; set; }

        public void ReadKCSTestDataProperties(List<PreferencePageReadPropertyItem> readPropertyItems)
        {
            if (readPropertyItems != null)
            {
                var kcsService = ServiceLocator.Instance.GetService<Model.KioskClientService.IKioskClientService>();
                bool allPropertiesRead = true;
                foreach (var readPropertyItem in readPropertyItems)
                {
                    // If the service or its TestData is missing, ReadResult becomes null and is
                    // counted as a failed read.
                    readPropertyItem.ReadResult = kcsService?.TestData?.ReadPropertyValue(this.CategoryName, readPropertyItem.PropertyName);
                    if (readPropertyItem.ReadResult == null || !readPropertyItem.ReadResult.Success)
                    {
                        allPropertiesRead = false;
                    }
                }
                // A single failure, for example one of three items, marks the whole batch as
                // failed; an empty list leaves allPropertiesRead true.
                this.ReadDataSucceeded = allPropertiesRead;
            }
        }

        public void ProcessReadActions(List<PreferencePageReadPropertyItem> readPropertyItems)
        {
            if (readPropertyItems != null)
            {
                foreach (var readPropertyItem in readPropertyItems)
                {
                    // A null ReadResult, from a missing service or an item never read, takes the
                    // failure branch.
                    if (readPropertyItem.ReadResult?.Success == true)
                    {
                        readPropertyItem.ReadSuccessAction.Invoke(readPropertyItem.ReadResult);
                    }
                    else
                    {
                        readPropertyItem.ReadFailAction.Invoke();
                        // When the result carries no error list, the generic "Unable to read" text
                        // is shown instead.
                        SetErrorMessage(string.Format("Error in KCS reading property {0}: ", readPropertyItem.PropertyName), readPropertyItem.ReadResult?.Errors, string.Format("Unable to read property {0}", readPropertyItem.PropertyName));
                    }
                }
            }
        }

        public void WriteKCSTestDataProperty(String propertyName, String propertyValue)
        {
            if (ReadDataSucceeded)
            {
                var writeResults = ServiceLocator.Instance.GetService<Model.KioskClientService.IKioskClientService>()?.TestData?.WritePropertyValue(this.CategoryName, propertyName, propertyValue);
                if (writeResults != null && writeResults.Success)
                {
                    // Passing null clears any earlier error shown in the UI.
                    UpdateUIErrorMessage?.Invoke(null); 
                }
                else
                {
                    SetErrorMessage(string.Format("Error in KCS saving property {0} with value '{1}': ", propertyName, propertyValue), writeResults?.Errors, string.Format("Unable to save property {0}", propertyName));
                }
            }
            else
            {
                UpdateUIErrorMessage?.Invoke(string.Format("Save of property {0} aborted because prior read failed.  Exit F4 screen and re-enter to attempt data reload.", propertyName));
            }
        }
        public void SetErrorMessage(String messageHeader, List<IError> errors, String genericErrorMessage)
        {
            // A non-null but empty list produces only the header text.
            if (errors != null)
            {
                StringBuilder messageFromErrorList = new StringBuilder(messageHeader);
                // Null formats as an empty string, so the first entry has no leading comma; two
                // errors give "header(c1) m1, (c2) m2".
                String separator = null;
                foreach (var error in errors)
                {
                    messageFromErrorList.Append(string.Format("{0}({1}) {2}", separator, error.Code, error.Message));
                    separator = ", ";
                }
                UpdateUIErrorMessage?.Invoke(messageFromErrorList.ToString());
            }
            else
            {
                UpdateUIErrorMessage?.Invoke(genericErrorMessage);
            }
        }
    }

    /// <summary>
    /// Pairs a property name with its callbacks; ReadResult is filled by ReadKCSTestDataProperties
    /// and consumed by ProcessReadActions.
    /// </summary>
    public class PreferencePageReadPropertyItem
    {
        public PreferencePageReadPropertyItem(String propertyName, Action<IReadTestDataValueResult> readSuccessAction, Action readFailureAction)
        {
            this.PropertyName = propertyName;
            this.ReadSuccessAction = readSuccessAction;
            this.ReadFailAction = readFailureAction;
        }

        public String PropertyName { get; set; }
        public Action<IReadTestDataValueResult> ReadSuccessAction { get; set; }
        public Action ReadFailAction { get; set; }
        public IReadTestDataValueResult ReadResult { get; set; }

    }
}
