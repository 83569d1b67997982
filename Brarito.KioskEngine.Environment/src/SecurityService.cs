using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Brarito.KioskEngine.ComponentModel;

namespace Brarito.KioskEngine.Environment
{
    /// <summary>
    /// The kiosk's local user accounts (staff logins), kept in Users.json under the engine's data folder with a
    /// salted hash of each password and an expiry date. Three failed logins in a row lock an account. The kiosk's
    /// Windows accounts and lock-down are not made here (a stand-in for that part): the accounts are the engine's
    /// own.
    /// </summary>
    public class SecurityService : ISecurityService
    {
        private const int LockoutThreshold = 3;
        private readonly string m_file;
        private readonly Dictionary<string, Account> m_accounts;

        public SecurityService(string dataPath)
        {
            m_file = Path.Combine(dataPath, "Users.json");
            m_accounts = File.Exists(m_file)
                ? JsonConvert.DeserializeObject<Dictionary<string, Account>>(File.ReadAllText(m_file))
                : new Dictionary<string, Account>();
            m_accounts = new Dictionary<string, Account>(m_accounts, StringComparer.OrdinalIgnoreCase);
        }

        public bool CreateUser(string userName, string password, int numberOfDaysToExpire)
        {
            lock (m_accounts)
            {
                if (string.IsNullOrEmpty(userName) || password == null || m_accounts.ContainsKey(userName))
                    return false;
                string salt = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
                m_accounts[userName] = new Account { Salt = salt, Hash = Hash(salt, password), Expires = DateTime.Now.AddDays(numberOfDaysToExpire) };
                Save();
                return true;
            }
        }

        /// <summary>
        /// True for the right password of an account that is neither locked nor expired.
        /// </summary>
        public bool Authenticate(string userName, string password)
        {
            lock (m_accounts)
            {
                Account account;
                if (userName == null || !m_accounts.TryGetValue(userName, out account) || account.FailedLogins >= LockoutThreshold || account.Expires < DateTime.Now)
                    return false;
                bool valid = password != null && account.Hash == Hash(account.Salt, password);
                account.FailedLogins = valid ? 0 : account.FailedLogins + 1;
                Save();
                return valid;
            }
        }

        public bool RemoveUser(string userName)
        {
            lock (m_accounts)
            {
                bool removed = userName != null && m_accounts.Remove(userName);
                if (removed)
                    Save();
                return removed;
            }
        }

        public bool UserExists(string userName, out bool isAccountLocked)
        {
            lock (m_accounts)
            {
                Account account;
                bool exists = userName != null && m_accounts.TryGetValue(userName, out account);
                isAccountLocked = exists && m_accounts[userName].FailedLogins >= LockoutThreshold;
                return exists;
            }
        }

        /// <summary>
        /// Moves the account's expiry to numberOfDays from now.
        /// </summary>
        public bool SlideExpirationDate(string userName, int numberOfDays)
        {
            lock (m_accounts)
            {
                Account account;
                if (userName == null || !m_accounts.TryGetValue(userName, out account))
                    return false;
                account.Expires = DateTime.Now.AddDays(numberOfDays);
                Save();
                return true;
            }
        }

        private static string Hash(string salt, string password)
        {
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(salt + password)));
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(m_file));
            File.WriteAllText(m_file, JsonConvert.SerializeObject(m_accounts, Formatting.Indented));
        }

        private sealed class Account
        {
            public string Salt { get; set; }
            public string Hash { get; set; }
            public DateTime Expires { get; set; }
            public int FailedLogins { get; set; }
        }
    }
}
