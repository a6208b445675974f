// Stand-in for the banking engine LT5 (LT5Banking.Interface), which cannot be had: the bank-access contacts it
// knows, as they are given to it. No bank is reached; every answer comes from the contacts given.
using System;
using System.Collections.Generic;
using System.Linq;

namespace LT5Banking.Interface
{
    /// <summary>A bank access (contact) of the banking engine.</summary>
    public class LtContact : IDisposable
    {
        public string BankCode { get; set; }

        /// <summary>The bank server's address.</summary>
        public string CommAdress { get; set; }

        public string HBCIVersion { get; set; }

        /// <summary>The access type's name, e.g. "FinTS", and the code the news service knows it by.</summary>
        public string AccessTypeName { get; set; }

        public string AccessTypeCode { get; set; }

        /// <summary>The active TAN procedure, or null.</summary>
        public string ActiveTanMethod { get; set; }

        /// <summary>The business transactions the bank offers, each with whether the account itself supports it.</summary>
        public IDictionary<string, bool> Transactions { get; } = new Dictionary<string, bool>();

        public bool Disposed { get; private set; }

        public void Dispose()
        {
            Disposed = true;
        }
    }

    /// <summary>The contacts given to the banking engine.</summary>
    public static class LtContacts
    {
        private static readonly List<LtContact> Contacts = new List<LtContact>();

        public static void Add(LtContact contact)
        {
            lock (Contacts)
            {
                Contacts.Add(contact);
            }
        }

        public static void Clear()
        {
            lock (Contacts)
            {
                Contacts.Clear();
            }
        }

        /// <summary>The contact of the bank, or null when there is none.</summary>
        public static LtContact Find(string bankCode)
        {
            lock (Contacts)
            {
                return string.IsNullOrEmpty(bankCode) ? null : Contacts.FirstOrDefault(c => c.BankCode == bankCode);
            }
        }
    }
}
