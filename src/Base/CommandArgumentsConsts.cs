namespace Rendazo.DalraNex.Services.Base
{
    /// <summary>The names of the command-line switches.</summary>
    public static class CommandArgumentsConsts
    {
        public const string MobseUseTestServer = "MobseUseTestServer";

        public const string InfoCenterTest = "InfoCenterTest";

        public const string BetaEnte = "BetaEnte";
    }
}
