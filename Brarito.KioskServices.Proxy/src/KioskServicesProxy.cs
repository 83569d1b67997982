namespace Brarito.KioskServices.Proxy
{
    using Brarito.Core;
    using Brarito.KioskServices.ComponentModel;
    using Brarito.KioskEngine.ComponentModel;
    using Brarito.REDS.Framework;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Http;
    using System.Text;
    using System.Web;
    using Brarito.Rental.Model;

    /// <summary>
    ///     Provides a proxy to the public Kiosk Services environment.
    /// </summary>
    public class KioskServicesProxy
    {
        /// <summary>
        ///     Singleton instance accessor for the local proxy.
        /// </summary>
        public static KioskServicesProxy Instance => Singleton<KioskServicesProxy>.Instance;

        /// <summary>
        ///     Serializes the given message object to JSON and executes it via the KioskServices message service.
        /// </summary>
        /// <param name="message">The message object to serialize and send to the KioskServices message service.</param>
        /// <returns>
        ///     The response from the KioskServices message service. If the operation was not successful then the dictionary
        ///     returned will be empty.
        /// </returns>
        public IDictionary<string, object> ExecuteMessage(object message)
        {
            return ExecuteMessage(message.ToJson());
        }

        public void RegisterCommunicationActivity(Action<object, EventArgs> action)
        {
            if (action != null) CommunicationActivity += (sender, eventArgs) => action(sender, eventArgs);
        }

        /// <summary>
        ///     Executes the given JSON request and returns the result of the KioskServices CommandDispatch.
        /// </summary>
        /// <param name="jsonRequest">The JSON-message to send to the KioskServices message service.</param>
        /// <returns>
        ///     The response from the KioskServices message service. If the operation was not successful then the dictionary
        ///     returned will be empty.
        /// </returns>
        public IDictionary<string, object> ExecuteMessage(string jsonRequest)
        {
            using (ExecutionTimer timer = new ExecutionTimer())
            {
                if (string.IsNullOrEmpty(Url) || string.IsNullOrEmpty(jsonRequest)) return new Dictionary<string, object>
                {
                    ["Success"] = false
                };

                try
                {
                    IObfuscationService requestObfuscationService = ServiceLocator.Instance.GetService<IObfuscationService>();

                    Dictionary<string, object> requestDict = jsonRequest.ToObject<Dictionary<string, object>>();
                    requestObfuscationService?.ObfuscateDictionary(requestDict);

                    if (requestDict.ContainsKey("OptInItems") && requestDict["OptInItems"] != null)
                    {
                        foreach (object item in requestDict["OptInItems"] as ArrayList)
                        {
                            Dictionary<string, object> optInItem = item as Dictionary<string, object>;

                            if (optInItem.ContainsKey("OptInMethodData") && optInItem["OptInMethodData"] != null)
                            {
                                optInItem["OptInMethodData"] = requestObfuscationService?.ObfuscateMessageData(optInItem["OptInMethodData"].ToString(), 'x');
                            }
                        }
                    }

                    if (requestDict.ContainsKey("CreditCard"))
                    {
                        Dictionary<string, object> creditCardDict = (Dictionary<string, object>)requestDict["CreditCard"];

                        requestObfuscationService?.ObfuscateDictionary(creditCardDict);

                        if (creditCardDict.ContainsKey("EmvTags") && creditCardDict["EmvTags"] != null)
                        {
                            IDictionary<string, object> emvDict = (IDictionary<string, object>)creditCardDict["EmvTags"];
                            Dictionary<string, object> newEmvDict = new Dictionary<string, object>();

                            foreach (KeyValuePair<string, object> kpair in emvDict)
                            {
                                newEmvDict.Add(kpair.Key, new string('x', ((string)kpair.Value).Length));
                            }

                            creditCardDict["EmvTags"] = newEmvDict;
                        }
                    }

                    if (requestDict.ContainsKey("Image"))
                    {
                        ArrayList imageData = requestDict["Image"] as ArrayList;
                        List<object> imageItems = imageData?.ToArray().ToList();
                        requestDict["Image"] = string.Format("{0} ... {1}",
                                                             imageData != null ? Math.Min(10, imageData.Count) > 0 ? string.Join(string.Empty, imageItems.Take(Math.Min(10, imageData.Count))) : string.Empty : string.Empty,
                                                             imageItems?.Count ?? 0);
                    }

                    // Log the request.
                    string requestString = requestDict.ToJson();
                    string prettyString = StringExtensionMethods.ToPrettyJson(requestString);
                    LogHelper.Instance.Log("KioskServicesProxy JSON request: {0}", prettyString.Length > 10000 ? requestString : prettyString);

                    // Perform the request.
                    string responseString = PerformRemoteMessage(jsonRequest);

                    Dictionary<string, object> responseDictionary = (responseString.ToObject<Dictionary<string, object>>()) ?? new Dictionary<string, object>();
                    requestObfuscationService?.ObfuscateDictionary(responseDictionary);

                    if (responseDictionary != null && responseDictionary.ContainsKey("CustomerProfile"))
                    {
                        Dictionary<string, object> custProfileDict = (Dictionary<string, object>)responseDictionary["CustomerProfile"];
                        requestObfuscationService?.ObfuscateDictionary(custProfileDict);
                    }

                    string responseOutString = responseDictionary.ToJson();

                    LogHelper.Instance.Log($"KioskServicesProxy JSON response: {responseOutString.ToPrettyJson()}");
                    LogHelper.Instance.Log("KioskServicesProxy call execution time: {0}", timer.Elapsed);

                    if (!string.IsNullOrEmpty(responseString))
                    {
                        // Fire off communication activity event.
                        foreach (EventHandler handler in CommunicationActivity?.GetInvocationList() ?? new Delegate[0]) handler.BeginInvoke(true, EventArgs.Empty, null, null);
                        return responseString.ToDictionary();
                    }

                    return new Dictionary<string, object>
                    {
                        ["Success"] = false
                    };
                }
                catch (Exception ex)
                {
                    LogHelper.Instance.Log("An unhandled exception was raised in KioskServicesProxy.ExecuteMessage.", ex);

                    Dictionary<string, object> returnDict = new Dictionary<string, object>();

                    returnDict["Success"] = false;
                    returnDict["ExceptionRaised"] = true;

                    WebException exAsWebEx = ex as WebException;

                    if (exAsWebEx != null && exAsWebEx.Response == null)
                    {
                        // Communcation activity with KioskServices failed. We never received
                        // a response from the server at all - this is the state we need to capture.
                        // This covers timeout, name resolution failure, etc.
                        foreach (EventHandler handler in CommunicationActivity?.GetInvocationList() ?? new Delegate[0]) handler.BeginInvoke(false, EventArgs.Empty, null, null);
                    }

                    return returnDict;
                }
            }
        }

        public Dictionary<string, string> GetCurrentVersions()
        {
            Dictionary<string, string> output = new Dictionary<string, string>();
            IMacroService service = ServiceLocator.Instance.GetService<IMacroService>();
            if (service != null)
            {
                output["Kiosk Engine"] = service["EngineVersion"];
                output["Hal Service"] = service["HALServiceVersion"] ?? "Not Found";
                output["Hal Client"] = service["HALVersion"] ?? "Not Found";
            }
            IDeviceServiceClientHelper deviceServiceClientHelper = ServiceLocator.Instance.GetService<IDeviceServiceClientHelper>();
            output["Device Service"] = deviceServiceClientHelper?.DeviceServiceVersion?.ToString() ?? "Not Found";
            output["Device Service Client"] = deviceServiceClientHelper?.DeviceServiceClientVersion?.ToString() ?? "Not Found";
            IKernelExtensionService extensionService = ServiceLocator.Instance.GetService<IKernelExtensionService>();
            if (extensionService != null)
            {
                foreach (IKernelExtension extension in extensionService.Extensions)
                {
                    output[extension.Name] = extension.Version;
                }
            }
            IResourceBundleService service2 = ServiceLocator.Instance.GetService<IResourceBundleService>();
            if (service2 != null)
            {
                foreach (IBundleSpecifier specifier in service2.Bundles)
                {
                    output[specifier.Name] = specifier.Version.ToString();
                }
            }
            return output;
        }

        /// <summary>
        ///     Gets or sets the KioskServices Protocol indicator (REST, Remoting)
        /// </summary>
        /// <value>The current KioskServicesProtocol, which specifies REST or NET Remoting.</value>
        public KioskServicesProtocol Protocol
        {
            get { return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<KioskServicesProtocol>("Remote Services\\Store Services", "KioskServicesProtocol", KioskServicesProtocol.Remoting); }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Store Services", "KioskServicesProtocol", value);
                RegisterChannel();
            }
        }

        /// <summary>
        ///     Provides the timeout value for the remote calls.
        /// </summary>
        public int Timeout
        {
            get { return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<int>("Remote Services\\Store Services", "KioskServicesTimeout", DefaultKioskServicesTimeout); }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Store Services", "KioskServicesTimeout", value);
                RegisterChannel();
            }
        }

        /// <summary>
        ///     Provides the URL for the remote KioskServices message service.
        /// </summary>
        public string Url
        {
            get { return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<string>("Remote Services\\Store Services", "KioskServicesURL", DefaultKioskServicesUrl); }
            set { ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Remote Services\\Store Services", "KioskServicesURL", value); }
        }

        /// <summary>
        ///     Defines the communication channel activity for the proxy. This is broken down as an event on the proxy that
        ///     provides feedback to the parent <see cref="IMessageProcessingService" /> for the current connection status.
        /// </summary>
        public event EventHandler CommunicationActivity;

        // ReSharper disable MemberCanBePrivate.Global
        internal const int DefaultKioskServicesTimeout = 30000; // 30 seconds
        internal const string DefaultKioskServicesUrl = "https://kioskservices.example/KioskServices/MessageService.rem";
        /// <summary>
        ///     The .NET remoting client channel used for the remote procedure calls.
        /// </summary>
        HttpChannel m_channel;
        // ReSharper restore MemberCanBePrivate.Global

        /// <summary>
        ///     Registers the remoting channel on the <see cref="KioskServicesProxy" />. This must be called from the same
        ///     thread as the originator of the remote calls.
        /// </summary>
        internal void RegisterChannel()
        {
            if (m_channel != null)
            {
                // Make sure that we can replace any timeout values by
                // removing and re-adding the channel.
                UnregisterChannel();
                LogHelper.Instance.Log("Unregistering remoting channel");
            }
            // Only register the channel client side when the remote protocol specifies .NET Remoting.
            if (Protocol != KioskServicesProtocol.Remoting) return;

            ListDictionary dictionary = new ListDictionary
            {
                {
                    "timeout", Timeout
                }
            };
            LogHelper.Instance.Log("Registering remoting channel with timeout {0}", Timeout);
            m_channel = new HttpChannel(dictionary, new BinaryClientFormatterSinkProvider(), null);
            ChannelServices.RegisterChannel(m_channel, false);
        }

        /// <summary>
        ///     Provides the locked-down constructor for the singleton pattern.
        /// </summary>
        private KioskServicesProxy()
        {
            RegisterChannel();
        }

        /// <summary>
        ///     Performs the .NET Remoting-based message execution and returns the raw string response.
        /// </summary>
        /// <param name="jsonRequest">The JSON message to send to KioskServices.</param>
        /// <returns>The response from the remote call as a serialized JSON dictionary.</returns>
        private string PerformRemoteMessage(string jsonRequest)
        {
            LogHelper.Instance.Log("KioskServicesProxy remote URL: {0}", Url);
            // ReSharper disable PossibleNullReferenceException
            if (Protocol == KioskServicesProtocol.Rest)
            {
                string urlEncoded = HttpUtility.UrlEncode(jsonRequest);
                string formattedPostData = string.Format("payload={0}", urlEncoded);

                // Prepare the web request object and set it up so we POST a form-encoded document
                // containing the "payload" element to be the URL-encoded JSON document.
                WebRequest webRequest = WebRequest.Create(Url);
                webRequest.Method = "POST";
                webRequest.ContentType = "application/x-www-form-urlencoded";
                webRequest.ContentLength = formattedPostData.Length;

                LogHelper.Instance.Log("...Making remote call using HTTPS POST.");
                Stream requestStream = webRequest.GetRequestStream();
                requestStream.Write(Encoding.UTF8.GetBytes(formattedPostData), 0, formattedPostData.Length);
                requestStream.Close();

                using (WebResponse response = webRequest.GetResponse())
                {
                    using (StreamReader sr = new StreamReader(response.GetResponseStream()))
                    {
                        return HttpUtility.UrlDecode(sr.ReadToEnd());
                    }
                }
            }
            else
            {
                IMessageService service = (IMessageService)Activator.GetObject(typeof(IMessageService), Url);
                if (service == null)
                {
                    LogHelper.Instance.Log("...KioskServicesProxy.PerformRemoteMessage unable to connect.", LogEntryType.Error);
                    return null;
                }
                LogHelper.Instance.Log("...Making remote call using .NET Remoting channel.");
                return service.Process(jsonRequest);
            }
        }

        /// <summary>
        ///     Unregisters the .NET remote channel, if its currently registered.
        /// </summary>
        private void UnregisterChannel()
        {
            if (m_channel == null && Protocol != KioskServicesProtocol.Remoting) return;
            ChannelServices.UnregisterChannel(m_channel);
            m_channel = null;
        }
    }
}
