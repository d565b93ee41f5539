// Stand-in for the sign-in service (identity pool and user accounts) behind UserIdent: identities and
// accounts (user name, password, e-mail) live in memory; every call answers at once through its callback.
using System;
using System.Collections.Generic;

namespace SignIn
{
    public static class SignInService
    {
        private class Account
        {
            public string identityId;
            public string username;
            public string password;
            public string email = string.Empty;
        }

        private static readonly object accountsLock = new object();
        private static readonly Dictionary<string, Account> accountsByName = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);

        public static void GetNewIdentity(Action<string> done)
        {
            done("local:" + Guid.NewGuid().ToString("N"));
        }

        // Answers the account's identity, or null and the error.
        public static void LogIn(string username, string password, Action<string, string> done)
        {
            Account account;
            lock (accountsLock)
            {
                accountsByName.TryGetValue(username ?? string.Empty, out account);
            }
            if (account == null || account.password != password)
            {
                done(null, "NotAuthorizedException: Incorrect username or password.");
                return;
            }
            done(account.identityId, null);
        }

        // Gives the identity a user name and password, so it can log in on another device.
        public static void Register(string identityId, string username, string password, Action<bool, string> done)
        {
            lock (accountsLock)
            {
                if (accountsByName.ContainsKey(username))
                {
                    done(false, "UsernameExistsException: User already exists");
                    return;
                }
                accountsByName[username] = new Account { identityId = identityId, username = username, password = password };
            }
            done(true, username);
        }

        public static void RegisterEmail(string username, string email, Action<bool, string> done)
        {
            lock (accountsLock)
            {
                Account account;
                if (!accountsByName.TryGetValue(username ?? string.Empty, out account))
                {
                    done(false, "UserNotFoundException: User does not exist.");
                    return;
                }
                foreach (Account other in accountsByName.Values)
                {
                    if (other != account && string.Equals(other.email, email, StringComparison.OrdinalIgnoreCase))
                    {
                        done(false, "AliasExistsException: Email already in use");
                        return;
                    }
                }
                account.email = email;
            }
            done(true, email);
        }

        // The e-mail of the account the identity registered (empty: none).
        public static string GetEmail(string identityId)
        {
            lock (accountsLock)
            {
                foreach (Account account in accountsByName.Values)
                {
                    if (account.identityId == identityId)
                    {
                        return account.email;
                    }
                }
            }
            return string.Empty;
        }

        // Sends the account's user name and a reset link to the e-mail (here: writes it to the log).
        public static void Recover(string email, Action<bool, string> done)
        {
            Account found = null;
            lock (accountsLock)
            {
                foreach (Account account in accountsByName.Values)
                {
                    if (string.Equals(account.email, email, StringComparison.OrdinalIgnoreCase))
                    {
                        found = account;
                    }
                }
            }
            if (found == null)
            {
                done(false, "UserNotFoundException: No account with this email.");
                return;
            }
            Console.WriteLine("[SignIn] recovery mail to " + email + ": user name " + found.username);
            done(true, email);
        }

        public static void ChangePassword(string username, string oldPassword, string newPassword, Action<bool, string> done)
        {
            lock (accountsLock)
            {
                Account account;
                if (!accountsByName.TryGetValue(username ?? string.Empty, out account) || account.password != oldPassword)
                {
                    done(false, "NotAuthorizedException: Incorrect username or password.");
                    return;
                }
                account.password = newPassword;
            }
            done(true, "OK");
        }
    }
}
