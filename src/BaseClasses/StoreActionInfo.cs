namespace Rendazo.DalraNex.Services.BaseClasses
{
    using System;

    /// <summary>
    /// Controll Action als Delegate mit parametern
    /// </summary>
    public class StoreActionInfo
    {
        /// <summary>
        /// Delegate der Action.
        /// </summary>
        public Delegate Delegate { get; set; }

        /// <summary>
        /// Parameter die dem Delegat bei Aufruf zu übegeben sind.
        /// </summary>
        public object[] Parameters { get; set; }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="action">Delegate der zu speicherten Action</param>
        public StoreActionInfo(Delegate action)
        {
            // Parameters is not set here and stays null until assigned.
            this.Delegate = action;
        }
    }
}
