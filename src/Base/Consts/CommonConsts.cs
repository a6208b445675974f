namespace Rendazo.DalraNex.Services.Base.Consts
{
    public static class CommonConsts
    {
        /// <summary>
        /// The product's default key is kept out of this code; it is left empty, so Encryption uses its own
        /// fallback key.
        /// </summary>
        public static string PrivatePassword { get; } = string.Empty;
    }
}
