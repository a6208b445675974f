using System;

using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Infocenter
{
    /// <summary>
    /// Query blocks until the server answers, so call it off the UI thread. checkCancellation is
    /// passed in so the caller can cancel during the call.
    /// </summary>
    public interface IInfocenterManager
    {
        #region methods

        /// <summary>
        /// Blockierend!
        /// Prüft auf dem Server, ob für das Konto oder für DalraNex aktuell Nachrichten vorhanden sind und liefert diese, falls
        /// vorhanden zurück.
        /// </summary>
        /// <returns>QueryResult, die Auskunft über den Status der Anfrage gibt.</returns>
		InfocenterManager.QueryResult Query(bool queryAll, string testFile, bool saveNewInfos, NewsCenterService.BankParameter bankParameter, Action checkCancellation);
        #endregion
    }

}
