namespace Rendazo.DalraNex.Services.LicenseAccess
{
    /// <summary>How the product is installed.</summary>
    public class ProductConfigurationManager
    {
        private static ProductConfigurationManager _instance;

        public static ProductConfigurationManager Instance
        {
            get { return _instance ?? (_instance = new ProductConfigurationManager()); }
        }

        /// <summary>True for the portable (USB stick) install; this is the installed one.</summary>
        public bool IsStick => false;

        public bool IsUnitTest => false;
    }
}
