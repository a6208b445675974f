namespace Rendazo.DalraNex.Services.NewsCenter
{
    /// <summary>The states the news service reports for a product (HoleInfocenterStatus).</summary>
    public static class InfocenterStatus
    {
        public const int Working = 1;

        public const int Error = 2;

        public const int CriticalError = 3;

        public const int SilentError = 4;

        public const int SilentCriticalError = 5;
    }
}
