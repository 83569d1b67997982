/*
 * Holds sessions in a concurrent dictionary keyed by the caller's id, or by a fresh Guid string
 * when none is given. The current session is tracked by that key alone, so GetCurrentSession looks
 * it up again on each call. StartUserInteraction starts a new session for the current store only
 * when no open current session exists. Each session object is also its own cart and records its
 * status, events and property-bag entries.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// The customers' shopping sessions by id; the session started last is the current one until another is set.
    /// </summary>
    public class ShoppingSessionService : IShoppingSessionService
    {
        /// <summary>
        /// Keyed by the id string that StartNewSession returns, which may differ from the session's
        /// Guid Id. No code here removes entries from it.
        /// </summary>
        private readonly ConcurrentDictionary<string, ShoppingSession> m_sessions = new ConcurrentDictionary<string, ShoppingSession>();
        /// <summary>
        /// Only the key is stored and it is not checked against the map, so an unknown id makes
        /// GetCurrentSession return null.
        /// </summary>
        private string m_current;

        public string StartNewSession(string storeNumber, string sessionId)
        {
            // A null id gets a new Guid string, which then parses back to the same Guid as the
            // session Id.
            string id = sessionId ?? Guid.NewGuid().ToString();
            // A session started under a name (the kernel's legacy active session) gets a new Guid as its Id.
            Guid guid;
            // Starting under an existing key replaces that session with a fresh open one.
            m_sessions[id] = new ShoppingSession(Guid.TryParse(id, out guid) ? guid : Guid.NewGuid(), storeNumber);
            // The newest session becomes current even if another one was set.
            m_current = id;
            return id;
        }

        public IShoppingSession GetSession(string sessionId)
        {
            ShoppingSession session;
            // A null id returns null instead of reaching ConcurrentDictionary, which throws on
            // null keys.
            return sessionId != null && m_sessions.TryGetValue(sessionId, out session) ? session : null;
        }

        public void SetCurrentSession(string sessionId)
        {
            m_current = sessionId;
        }

        public IShoppingSession GetCurrentSession()
        {
            return GetSession(m_current);
        }

        public bool StartUserInteraction()
        {
            var current = GetCurrentSession();
            // An open current session is kept and false is returned; a missing, complete or
            // abandoned one leads to a new session.
            if (current != null && current.Status == ShoppingSessionStatus.Open)
                return false;
            // The new session keeps the previous session's store number (null when there was none)
            // and gets a fresh Guid key.
            StartNewSession(current?.StoreNumber, null);
            return true;
        }

        /// <summary>
        /// A session is open until it ends (complete) or is abandoned; its cart holds the customer's e-mail, postal
        /// code and cart type.
        /// </summary>
        private sealed class ShoppingSession : IShoppingSession, IShoppingCart
        {
            /// <summary>
            /// Holds pairs of event type and description in the order added; List is not
            /// thread-safe, so AddEvent locks it.
            /// </summary>
            private readonly List<KeyValuePair<ShoppingSessionEventType, string>> m_events = new List<KeyValuePair<ShoppingSessionEventType, string>>();
            /// <summary>
            /// Also backs PropertyBag, so entries set through that dictionary and through
            /// SetPropertyBagEntry are the same entries.
            /// </summary>
            private readonly ConcurrentDictionary<string, string> m_propertyBag = new ConcurrentDictionary<string, string>();

            public ShoppingSession(Guid id, string storeNumber)
            {
                Id = id;
                StoreNumber = storeNumber;
            }

            public Guid Id { get; }
            public string StoreNumber { get; }
            public long ReferenceNumber { get; private set; }
            public bool AuthAcceptFlag { get; private set; }
            public int AuthRuleId { get; private set; }
            public decimal AuthAmount { get; private set; }
            public bool SkipAuthRule { get; private set; }
            public bool PlayPassPromptAccepted { get; set; }
            public int PlayPassPointsEarned { get; set; }
            public IDictionary<string, string> PropertyBag => m_propertyBag;
            public bool UseCredits { get; set; }
            public bool Blocklisted { get; set; }
            public string Email { get; private set; }
            public string PostalCode { get; private set; }
            public ShoppingCartType Type { get; private set; }
            public string AbandonReason { get; private set; }
            /// <summary>
            /// Abandon and End each change the status only from Open, so whichever runs first sets
            /// the final status.
            /// </summary>
            public ShoppingSessionStatus Status { get; private set; } = ShoppingSessionStatus.Open;

            public IShoppingCart ShoppingCart
            {
                // The session is its own cart, so cart setters change this session's Email,
                // PostalCode and Type.
                get { return this; }
            }

            public void AddEvent(ShoppingSessionEventType type, string description)
            {
                lock (m_events)
                    m_events.Add(new KeyValuePair<ShoppingSessionEventType, string>(type, description));
            }

            public void Abandon(string reason)
            {
                if (Status != ShoppingSessionStatus.Open)
                    return;
                // The reason is kept only for the first abandon of an open session.
                AbandonReason = reason;
                Status = ShoppingSessionStatus.Abandoned;
            }

            public void End()
            {
                // Ending an abandoned session leaves it abandoned.
                if (Status == ShoppingSessionStatus.Open)
                    Status = ShoppingSessionStatus.Complete;
            }

            public void SetEmail(string email)
            {
                Email = email;
            }

            public void SetPostalCode(string postalCode)
            {
                PostalCode = postalCode;
            }

            public void SetType(ShoppingCartType type)
            {
                Type = type;
            }

            public void SetReferenceNumber(long referenceNumber)
            {
                ReferenceNumber = referenceNumber;
            }

            public void SetVariableAuthValues(bool authAcceptFlag, int authRuleId, decimal authAmount, bool skipAuthRule)
            {
                AuthAcceptFlag = authAcceptFlag;
                AuthRuleId = authRuleId;
                AuthAmount = authAmount;
                SkipAuthRule = skipAuthRule;
            }

            public string GetPropertyBagEntry(string name)
            {
                string value;
                // A missing name gives null; a null name throws from the concurrent dictionary.
                return m_propertyBag.TryGetValue(name, out value) ? value : null;
            }

            public void SetPropertyBagEntry(string name, string value)
            {
                // Adds the entry or overwrites an existing one.
                m_propertyBag[name] = value;
            }

            public void Commit(string reason)
            {
                // Only records an event; the status does not change.
                AddEvent(ShoppingSessionEventType.ShoppingCartCommit, reason);
            }
        }
    }
}
