using Rendazo.Utils.Classes;
using System;
using Rendazo.DalraNex.Services.Commands;
using Rendazo.DalraNex.Services.Configurations;
using Rendazo.DalraNex.Services.Hinweise;
using Rendazo.DalraNex.Services.LicenseAccess;
using Microsoft.Practices.Prism.Commands;

namespace Rendazo.DalraNex.Services.Classes
{
    public static class WebHelper
    {
        #region --- Public Methods ---
        /// <summary>
        ///     Öffnet einer Webseite.
        ///     Trägt bei Bedarf die Addresse des Proxyservers, sowie die Benutzerdaten ein.
        /// </summary>
        /// <param name="uri">Die aufzurufende Webseite</param>
        public static bool CallUrl(Uri uri)
        {
            // A null Uri becomes a null string, so the call ends in the empty-url branch and
            // returns false.
            return CallUrl(uri?.AbsoluteUri);
        }

        /// <summary>
        ///     Öffnet einer Webseite.
        ///     Trägt bei Bedarf die Addresse des Proxyservers, sowie die Benutzerdaten ein.
        /// </summary>
        /// <param name="url">Die aufzurufende Webseite</param>
        public static bool CallUrl(string url)
        {
            return CallUrl(url, false, false, false);
        }

        /// <summary>
        ///     Öffnet einer Webseite.
        ///     Trägt bei Bedarf die Addresse des Proxyservers, sowie die Benutzerdaten ein.
        /// </summary>
        /// <param name="url">Die aufzurufende Webseite</param>
        /// <param name="silent">Falls auftretende Fehlermeldungen im Stillen behandelt werden sollen. </param>
        public static bool CallUrl(string url, bool silent)
        {
            return CallUrl(url, silent, false, false);
        }

        /// <summary>
        ///     Öffnet einer Webseite.
        ///     Trägt bei Bedarf die Addresse des Proxyservers, sowie die Benutzerdaten ein.
        /// </summary>
        /// <param name="url">Die aufzurufende Webseite</param>
        /// <param name="silent">Falls auftretende Fehlermeldungen im Stillen behandelt werden sollen. </param>
        public static bool CallUrl(string url, bool silent, bool exceptOnError)
        {
            return CallUrl(url, silent, exceptOnError, false);
        }

        /// <summary>
        ///     Öffnet einer Webseite.
        ///     Trägt bei Bedarf die Addresse des Proxyservers, sowie die Benutzerdaten ein.
        /// </summary>
        /// <param name="url">Die aufzurufende Webseite</param>
        /// <param name="silent">Falls auftretende Fehlermeldungen im Stillen behandelt werden sollen. </param>
        public static bool CallUrl(string url, bool silent, bool exceptOnError, bool useExtern)
        {
            // Returns false for null or empty input before any proxy check or browser call.
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            // The proxy check may ask the user for credentials, so silent mode skips it
            // altogether.
            if (!silent)
            {
                CheckForProxyAuthentication(url);
            }

            // The built-in browser is used only when the setting is on, the license allows the
            // feature and the caller did not ask for the external browser; otherwise the system
            // browser is opened.
            if (Configurations.Einstellungen.ProgrammEinstellungen.UseBrowser &&
                LicenseService.ProduktConfig.Features.IsAllowed(BasicFeatures.MenuAnsichtBrowser) && !useExtern)
            {
                MainCommands.OpenWebPageCommand.Execute(url);
                return true;
            }

            try
            {
                WebInfo.OpenWebPage(url);
                return true;
            }
            catch (ConnectionException)
            {
                // A missing connection is reported to the user without logging, whereas other
                // errors are logged first.
                if (!silent)
                {
                    HinweisProvider.Show(HinweisKonstanten.HKeineInternetVerbindungHergestellt);
                }

                // With exceptOnError the exception is rethrown after the message, so the caller
                // sees it and gets no return value.
                if (exceptOnError)
                {
                    throw;
                }
            }
            catch (Exception exception)
            {
                DefaultLogging.Log(exception);

                if (!silent)
                {
                    HinweisProvider.Show(HinweisKonstanten.HFehlermeldung,
                                         $@"Fehler bei Aufruf von ""{url}"" aufgetreten: {exception.Message}");
                }

                if (exceptOnError)
                {
                    throw;
                }
            }

            // Reached only when an exception was caught and not rethrown.
            return false;
        }


        /// <summary>
        ///     Prüft ob ein Authentifizierung für den Proxyserver nötig ist.
        /// </summary>
        public static void CheckForProxyAuthentication()
        {
            // Uses a fixed default address for the check when no target url is known.
            CheckForProxyAuthentication("http://www.vendor.example");
        }

        /// <summary>
        ///     Prüft ob ein Authentifizierung für den Proxyserver nötig ist.
        /// </summary>
        /// <param name="url">Die aufzurufende Webseite</param>
        public static void CheckForProxyAuthentication(string url)
        {
            // Every failure of the check is logged and swallowed, so opening the page goes ahead
            // anyway.
            try
            {
                if (WebInfo.ProxyAuthenticationRequired)
                {
                    MainCommands.AskForProxyCommand.Execute(url);
                }
            }
            catch (Exception exception)
            {
                DefaultLogging.Log(exception);
            }
        }

        #endregion
    }
}
