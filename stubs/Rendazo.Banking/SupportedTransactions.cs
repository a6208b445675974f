// Stand-in for the maker's banking adapter library Rendazo.Banking.Adapter, which cannot be had: the business
// transactions the bank reports for an account, answered from the contacts given to the LT5 stand-in.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LT5Banking.Interface;
using Rendazo.Banking.Adapter.Interfaces;

namespace Rendazo.Banking.Adapter.Interfaces
{
    /// <summary>An account as the banking adapter knows it.</summary>
    public interface IBankAccount
    {
        string BLZ { get; }
    }

    public interface ISupportedTransaction
    {
        /// <summary>True when the account itself supports the transaction, not only the bank.</summary>
        bool AccountSupported { get; }

        string Transaction { get; }
    }

    public interface ISupportedTransactionsResponse
    {
        IEnumerable<ISupportedTransaction> Transactions { get; }
    }
}

namespace Rendazo.Banking.Adapter.Extensions
{
    public static class BankAccountExtensions
    {
        /// <summary>The business transactions of the account's bank contact; none without a contact.</summary>
        public static Task<ISupportedTransactionsResponse> GetSupportedTransactionsAsync(this IBankAccount account)
        {
            LtContact contact = LtContacts.Find(account.BLZ);
            var transactions = contact == null
                ? new List<ISupportedTransaction>()
                : contact.Transactions.Select(t => (ISupportedTransaction)new SupportedTransaction(t.Key, t.Value)).ToList();
            return Task.FromResult<ISupportedTransactionsResponse>(new SupportedTransactionsResponse(transactions));
        }

        private class SupportedTransaction : ISupportedTransaction
        {
            public SupportedTransaction(string transaction, bool accountSupported)
            {
                Transaction = transaction;
                AccountSupported = accountSupported;
            }

            public bool AccountSupported { get; }

            public string Transaction { get; }
        }

        private class SupportedTransactionsResponse : ISupportedTransactionsResponse
        {
            public SupportedTransactionsResponse(IEnumerable<ISupportedTransaction> transactions)
            {
                Transactions = transactions;
            }

            public IEnumerable<ISupportedTransaction> Transactions { get; }
        }
    }
}
