namespace Rendazo.DalraNex.Services.Hinweise
{
    /// <summary>The answers a notice gives back.</summary>
    public static class HinweisResult
    {
        /// <summary>The question was confirmed.</summary>
        public const int Yes = 4;
    }
}
