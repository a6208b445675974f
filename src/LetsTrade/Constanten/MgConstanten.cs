namespace Rendazo.DalraNex.LetsTrade.Constanten
{
    public static class MgConstanten
    {
        /// <summary>Where a scheduled payment is kept, as stored in Termin.Location.</summary>
        public enum DaLocation
        {
            /// <summary>Forecast only.</summary>
            Visual,
            /// <summary>Internal.</summary>
            Local,
            /// <summary>Offline standing order.</summary>
            Datasafe,
            /// <summary>Standing order at the bank.</summary>
            Online
        }
    }
}
