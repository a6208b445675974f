// Stand-in for the banking engine's common library LT5Common, which cannot be had: the access type of an account.
namespace LT5Common
{
    /// <summary>How an account is reached: its name and the code the news service knows it by.</summary>
    public class LtAccessType
    {
        public LtAccessType(string name, string webserviceDescription)
        {
            Name = name;
            WebserviceDescription = webserviceDescription;
        }

        /// <summary>The access type of an account without a bank contact.</summary>
        public static LtAccessType Offline { get; } = new LtAccessType("Offline", string.Empty);

        public string Name { get; }

        public string WebserviceDescription { get; }
    }
}
