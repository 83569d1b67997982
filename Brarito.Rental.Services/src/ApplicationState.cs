/*
 * Holds process-wide kiosk state behind a singleton that is created on first access and registers
 * itself with the service locator as IApplicationState. Some values are plain fields. Others are
 * read live from the machine settings store or the text-to-speech service on every request. The
 * maintenance-mode part keeps a list of (source, code) reasons, and the kiosk counts as in
 * maintenance while at least one reason is present. Adding a reason skips duplicates, and both
 * adding and removing raise events while holding the same lock that guards the list.
 */
using Newtonsoft.Json;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model;
using Brarito.Rental.Model.KioskProduct;
using System.Collections.Generic;
using System.Linq;

namespace Brarito.Rental.Services
{
    public class ApplicationState : IApplicationState
    {
        /// <summary>
        /// Raised once for each reason actually added; adding a duplicate raises nothing.
        /// </summary>
        public delegate void OnAddMaintenanceModeReason(IMaintenanceModeReason addedMaintenanceModeReason);

        /// <summary>
        /// The remaining list passed to handlers is a fresh copy built after the removal, so
        /// handlers can keep or change it without touching the stored list.
        /// </summary>
        public delegate void OnRemoveMaintenanceModeReason(IMaintenanceModeReason removedMaintenanceModeReason, List<IMaintenanceModeReason> remainingMaintenanceModeReasons);

        private class MaintenanceModeReason : IMaintenanceModeReason
        {
            public MaintenanceModeSource Source { get; set; }

            public string Code { get; set; }
        }

        /// <summary>
        /// Guards the reason list, and stays held while the add and remove events run, so handlers
        /// execute inside this lock.
        /// </summary>
        private readonly object _lockObject = new object();

        private readonly List<IMaintenanceModeReason> _reasonsForMaintenanceMode = new List<IMaintenanceModeReason>();

        private bool _needToReloadCarousel;

        private string _inCartTemplateName;

        private bool _isADAAccessible;

        private static ApplicationState _applicationState;

        public static ApplicationState Instance
        {
            get
            {
                // On first access this creates the instance and publishes it to ServiceLocator, so
                // later lookups of IApplicationState return this same object.
                if (_applicationState == null)
                {
                    _applicationState = new ApplicationState();
                    ServiceLocator.Instance.AddService(typeof(IApplicationState), _applicationState);
                }
                return _applicationState;
            }
        }

        public bool IsADAAccessible
        {
            get
            {
                return _isADAAccessible;
            }
            set
            {
                _isADAAccessible = value;
            }
        }

        public bool IsABEOn
        {
            get
            {
                ITextToSpeechService service = ServiceLocator.Instance.GetService<ITextToSpeechService>();
                // True when the accessibility flag is set, or when a text-to-speech service is
                // registered and reports TTS enabled; a missing service counts as disabled.
                return IsADAAccessible || service != null && service.TTSEnabled;
            }
        }

        public string InCartTemplateName
        {
            get
            {
                return _inCartTemplateName;
            }
            set
            {
                _inCartTemplateName = value;
            }
        }

        public bool VerboseLogging
        {
            get
            {
                // If no settings store is registered the value is null, TryParse fails and result
                // stays false; parsing ignores case, so "true" and "True" both turn logging on.
                string value = ServiceLocator.Instance.GetService<IMachineSettingsStore>()?.GetValue<string>("Store", "VerboseLogging", "False");
                bool result;
                bool.TryParse(value, out result);
                return result;
            }
        }

        public List<IKioskProduct> BrowseProducts { get; set; }

        public bool IsStandAlone
        {
            get
            {
                return ServiceLocator.Instance.GetService<IMachineSettingsStore>().GetValue<bool>("Store", "StandAlone", false);
            }
            set
            {
                ServiceLocator.Instance.GetService<IMachineSettingsStore>().SetValue("Store", "StandAlone", value);
            }
        }

        public bool NeedToReloadCarousel
        {
            get
            {
                return _needToReloadCarousel;
            }
            set
            {
                _needToReloadCarousel = value;
            }
        }

        public bool IsInMaintenanceMode
        {
            get
            {
                lock (_lockObject)
                {
                    // Maintenance mode means only that some reason is present, so removing the
                    // last reason ends it.
                    return _reasonsForMaintenanceMode?.Any() ?? false;
                }
            }
        }

        public bool HasMaintenanceModeReason(MaintenanceModeSource source, string code)
        {
            return _reasonsForMaintenanceMode?.Any((IMaintenanceModeReason x) => x.Source == source && x.Code == code) ?? false;
        }

        public List<IMaintenanceModeReason> GetMaintenanceModeReasons()
        {
            // Builds new reason objects instead of returning the stored ones, so callers cannot
            // change the stored entries through the result.
            List<IMaintenanceModeReason> list = new List<IMaintenanceModeReason>();
            if (_reasonsForMaintenanceMode != null)
            {
                foreach (IMaintenanceModeReason item in _reasonsForMaintenanceMode)
                {
                    list.Add(new MaintenanceModeReason
                    {
                        Source = item.Source,
                        Code = item.Code
                    });
                }
            }
            return list;
        }

        public void AddMaintenanceModeReason(MaintenanceModeSource source, string code)
        {
            lock (_lockObject)
            {
                IMaintenanceModeReason maintenanceModeReason = new MaintenanceModeReason
                {
                    Source = source,
                    Code = code
                };
                // A reason is identified by its Source and Code pair; adding the same pair again
                // leaves the list unchanged, writes no log line and raises no event.
                if (!_reasonsForMaintenanceMode.Any((IMaintenanceModeReason x) => x.Source == source && x.Code == code))
                {
                    _reasonsForMaintenanceMode.Add(maintenanceModeReason);
                    LogHelper.Instance.Log($"Adding reason for maintenance mode: Source: {source}, Code: {code}");
                    this.OnAddMaintenanceModeReasonHandler?.Invoke(maintenanceModeReason);
                }
            }
        }

        public void RemoveMaintenanceModeReason(MaintenanceModeSource source, string code)
        {
            lock (_lockObject)
            {
                // Looks up the stored instance because the private overload removes by reference;
                // an unmatched pair yields null, which that overload ignores.
                IMaintenanceModeReason reasonForMaintenanceMode = _reasonsForMaintenanceMode.FirstOrDefault((IMaintenanceModeReason x) => x.Source == source && x.Code == code);
                RemoveMaintenanceModeReason(reasonForMaintenanceMode);
            }
        }

        public void RemoveMaintenanceModeReason(MaintenanceModeSource source)
        {
            lock (_lockObject)
            {
                // ToList takes a snapshot of the matching reasons first, since each removal
                // changes the list being filtered; one remove event is raised per matching reason.
                _reasonsForMaintenanceMode.Where((IMaintenanceModeReason x) => x.Source == source).ToList().ForEach(delegate (IMaintenanceModeReason x)
                {
                    RemoveMaintenanceModeReason(x);
                });
            }
        }

        public bool HasMinutesInMaintenanceModeSource
        {
            get
            {
                lock (_lockObject)
                {
                    // True when any reason comes from one of the three Minutes sources; reasons
                    // from all other sources are ignored.
                    return (_reasonsForMaintenanceMode?.Any((IMaintenanceModeReason x) => x.Source == MaintenanceModeSource.MinutesServiceReadFailed || x.Source == MaintenanceModeSource.MinutesRentalFullAccessCodeNotFound || x.Source == MaintenanceModeSource.MinutesRentalCheckInAccessCodeNotFound)).GetValueOrDefault();
                }
            }
        }

        public event OnRemoveMaintenanceModeReason OnRemoveMaintenanceModeReasonHandler;

        public event OnAddMaintenanceModeReason OnAddMaintenanceModeReasonHandler;

        /// <summary>
        /// Drops every subscriber at once, not just one handler.
        /// </summary>
        public void ClearOnRemoveMaintenanceModeReasonHandler()
        {
            this.OnRemoveMaintenanceModeReasonHandler = null;
        }

        public void ClearOnAddMaintenanceModeReasonHandler()
        {
            this.OnAddMaintenanceModeReasonHandler = null;
        }

        private void RemoveMaintenanceModeReason(IMaintenanceModeReason reasonForMaintenanceMode)
        {
            if (reasonForMaintenanceMode == null)
            {
                return;
            }
            // The public callers already hold this lock; C# locks are re-entrant on the same
            // thread, so taking it again here does not block.
            lock (_lockObject)
            {
                _reasonsForMaintenanceMode.Remove(reasonForMaintenanceMode);
                LogHelper.Instance.Log($"Removing maintenance mode reason: Source {reasonForMaintenanceMode?.Source}, Code {reasonForMaintenanceMode?.Code}");
                // The copy passed to handlers is built after the removal, so it never contains the
                // removed reason.
                this.OnRemoveMaintenanceModeReasonHandler?.Invoke(reasonForMaintenanceMode, GetMaintenanceModeReasons());
            }
        }
    }
}
