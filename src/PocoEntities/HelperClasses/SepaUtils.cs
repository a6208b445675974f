using Rendazo.DalraNex.LetsTrade.Constanten;

namespace Rendazo.DalraNex.Services.PocoEntities.HelperClasses
{
    /// <summary>Groups of the SEPA order types.</summary>
    public static class SepaUtils
    {
        /// <summary>The SEPA direct debit orders: create, edit and delete.</summary>
        public static bool IsSepaLastschrift(TransactionType type)
        {
            return type == TransactionType.SepaLastschrift ||
                   type == TransactionType.SepaLastschriftBearbeiten ||
                   type == TransactionType.SepaLastschriftLoeschen;
        }

        /// <summary>The SEPA edit orders that are changed through a new order of their create type.</summary>
        public static bool IsSepaLastschriftBearbeiten(TransactionType type)
        {
            return type == TransactionType.SepaLastschriftBearbeiten ||
                   type == TransactionType.SepaTerminUeberweisungBearbeiten ||
                   type == TransactionType.BankenuebergreifendeSepaSofortUeberweisungBearbeiten;
        }

        public static bool IsSepaLastschriftEinrichten(TransactionType type)
        {
            return type == TransactionType.SepaLastschrift;
        }
    }
}
