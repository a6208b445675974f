/*
 * Answers licence checks with one IsAllowed overload per feature enum; the compiler picks the
 * overload from the argument's enum type. Each overload returns false whatever the value, so every
 * feature check made through this class reports not allowed.
 */
namespace Rendazo.DalraNex.Services.LicenseAccess
{
    /// <summary>The licence check of the features: without a licence nothing is allowed.</summary>
    public class Features
    {
        /// <summary>
        /// The argument is never read, so an undefined enum value also gives false.
        /// </summary>
        public bool IsAllowed(BasicFeatures feature)
        {
            return false;
        }

        public bool IsAllowed(BookingFeatures feature)
        {
            return false;
        }

        public bool IsAllowed(TransactionTypes feature)
        {
            return false;
        }

        public bool IsAllowed(DashboardFeatures feature)
        {
            return false;
        }

        public bool IsAllowed(BSEFeatures feature)
        {
            return false;
        }

        public bool IsAllowed(AccountTypes feature)
        {
            return false;
        }

        public bool IsAllowed(CategoryFeatures feature)
        {
            return false;
        }
    }
}
