/*
 * Fetches infocenter news for the client in two ways. InfocenterTaskWrapper runs an infocenter
 * manager query on a worker thread and cancels it through its own token source when disposed.
 * NewsCenterService is a lazily created singleton whose GetNews opens a SOAP client, builds a
 * request key with GetKey and checks GetStatus. Only when the status is "Working" does it collect
 * per-account bank parameters through FillWebserviceParameterValues, add license and version data,
 * and request the news table. GetNewsDateTo then recomputes each row's end date, and failures are
 * logged so callers get an empty or partly processed table instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Rendazo.DalraNex.Services.Base;
using Rendazo.DalraNex.Services.Configurations.Einstellungen;
using Rendazo.DalraNex.Services.LicenseAccess;
using Rendazo.DalraNex.Services.NewsCenter;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.Utils.Classes;
using LT5Banking.Interface;
using LT5Common;
using Rendazo.DalraNex.LetsTrade.Constanten;
using Rendazo.DalraNex.LetsTrade.Contracts;
using Rendazo.DalraNex.Services.Interfaces;

namespace Rendazo.DalraNex.Services.Infocenter
{
    /// <summary>
    /// Runs one query per call on the thread pool; Dispose is the only way to cancel a running
    /// query.
    /// </summary>
    public class InfocenterTaskWrapper : IDisposable
    {
        private readonly IInfocenterManager _infocenterManager;

        /// <summary>
        /// Created once in the constructor and set to null by Dispose, so QueryAsync can only be
        /// used before the wrapper is disposed.
        /// </summary>
        private CancellationTokenSource _tokenSource;

        /// <summary>
        /// Erstellt eine neue Instanz dieser Klasse.
        /// </summary>
        public InfocenterTaskWrapper(IInfocenterManager infocenterManager)
        {
            _infocenterManager = infocenterManager;
            _tokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Query Infocenter as async task.
        /// </summary>
        public async Task<IEnumerable<Info>> QueryAsync(NewsCenterService.BankParameter bankParameter)
        {
            try
            {
                // The token is copied into a local so the lambda does not read the field that
                // Dispose later sets to null.
                var token = _tokenSource.Token;
                // The last argument is a callback that throws once cancellation is requested, so
                // the query stops at whatever point the manager invokes it. Passing the token to
                // Task.Run also keeps the work from starting at all if cancellation came first.
                var queryResult = await Task.Run(() => _infocenterManager.Query(false, null, false, bankParameter, () =>
                {
                    if (token.IsCancellationRequested)
                    {
                        token.ThrowIfCancellationRequested();
                    }
                }), token).ConfigureAwait(false);
                // Only the received messages are passed on; the rest of the query result is
                // dropped.
                return queryResult.ReceivedMessages;
            }
            catch (OperationCanceledException)
            {
                // A cancelled query yields null rather than an empty sequence, so callers must
                // check for null.
                return null;
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="InfocenterTaskWrapper" /> class.
        /// </summary>
        ~InfocenterTaskWrapper()
        {
            // Dispose(false) returns at once, so the finalizer neither cancels nor disposes the
            // token source.
            Dispose(false);
        }

        /// <summary>
        /// Führt anwendungsspezifische Aufgaben durch, die mit der Freigabe, der Zurückgabe oder dem Zurücksetzen von nicht verwalteten Ressourcen zusammenhängen.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The null check makes repeated Dispose calls harmless. Cancel runs before Dispose so a
        /// query still in progress sees the request through its callback. The argument true lets
        /// the first exception from a registered callback propagate at once.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposing || _tokenSource == null)
                return;
            _tokenSource.Cancel(true);
            _tokenSource.Dispose();
            _tokenSource = null;
        }
    }

    public class NewsCenterService
    {
        /// <summary>
        /// Describes a single bank when there are no Konto objects to read from;
        /// FillWebserviceParameterValues turns it into a one-entry parameter set.
        /// </summary>
        public class BankParameter
        {
            public string BankCode { get; set; }
            public AccountType AccountType { get; set; }
            public string Bankname { get; set; }
            public string Bic { get; set; }
            public string Url { get; set; }
            public string HbciVersion { get; set; }
            public bool Kontoeinrichtung { get; set; }
            public string ZugangsArt { get; set; }

        }

        // AccountTypQuery
        private readonly Dictionary<AccountType, string> _accountTypeDictionary;

        private static NewsCenterService _instance;

        /// <summary>
        /// The instance is created on first access and reused afterwards; the constructor only
        /// fills the account type map.
        /// </summary>
        public static NewsCenterService Instance
        {
            get { return _instance ?? (_instance = new NewsCenterService()); }
        }

        private NewsCenterService()
        {
            _accountTypeDictionary = new Dictionary<AccountType, string>
                                         {
                                             { AccountType.Giro, "ktGiro" },
                                             { AccountType.Bargeld, "ktBargeld" },
                                             { AccountType.Geldkarte, "ktGeldKarte" },
                                             { AccountType.Haushaltsbuch, "ktHaushaltsbuch" },
                                             { AccountType.Sparkonto, "ktSparbuch" },
                                             { AccountType.Festgeldkonto, "ktFestgeld" },
                                             { AccountType.Bausparkonto, "ktBauspar" },
                                             { AccountType.Rentenkonto, "ktRentenkonto" },
                                             { AccountType.Sparplan, "ktSparplan" },
                                             { AccountType.Kredit, "ktKredit" },
                                             { AccountType.Kreditkarte, "ktKreditkarte" },
                                             { AccountType.Hypothekarkredit, "ktHypotheke" },
                                             { AccountType.Versicherungsvertrag, "ktVersicherung" },
                                             { AccountType.Sachwert, "ktSachwert" },
                                             { AccountType.AktienDepot, "ktAktienDepot" },
                                             { AccountType.FestzinsDepot, "ktFestzinsDepot" },
                                             { AccountType.Punktekonto, "ktPunkteKonto" },
                                             { AccountType.Zahlungsdienstekonto, "ktZahlungsservice" }
                                         };
                                        
        }

        /// <summary>
        /// Die News vom Webservice holen.
        /// </summary>
        internal DataTable GetNews(object bankLoginInfosOrKonten, bool alleNachrichtenFuerDerivat, IEnumerable<string> messageIds, string testDateiname = null)
        {
            // Starts as an empty table so that every exit path, including the status check failing
            // and the catch blocks, returns a table and never null.
            var newsTable = new DataTable();

            try
            {
                const string product = "DalraNex";
                const string produktsubtype = "";

                // Joined in the order MajorRevision, Major, Minor, Build, for example
                // "0,10,0,19045" for version 10.0.19045 with major revision 0.
                string osversion = Environment.OSVersion.Version.MajorRevision + "," + Environment.OSVersion.Version.Major + "," +
                                   Environment.OSVersion.Version.Minor + "," + Environment.OSVersion.Version.Build;
                // GetEntryAssembly can return null, for example when the code is hosted by
                // unmanaged code, so the executing assembly serves as the fallback.
                string clientVersion = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString();


                var fileInfo = new FileInfo(Rendazo.Utils.Classes.Utils.GetExecuting());
                var dirInfo = fileInfo.Directory;
                FileVersionInfo letsTradeVersionInfo = null;
                FileVersionInfo ddbaVersionInfo = null;
                FileVersionInfo adapterVersionInfo = null;

                // The three versions are read from the LT subfolder next to the executable.
                // GetVersionInfo throws for a missing file, which ends in the outer catch and
                // returns the empty table.
                if (dirInfo != null) // Richtige LT5.dlls finden
                {
                    letsTradeVersionInfo = FileVersionInfo.GetVersionInfo(Path.Combine(dirInfo.FullName, "LT\\LetsTrade.dll"));
                    ddbaVersionInfo = FileVersionInfo.GetVersionInfo(Path.Combine(dirInfo.FullName, "LT\\DDBAC.Net.dll"));
                    adapterVersionInfo = FileVersionInfo.GetVersionInfo(Path.Combine(dirInfo.FullName, "LT\\LetsTradeAdapter.dll"));
                }

                // The using block disposes the SOAP client after both the status check and the
                // news request.
                using (var webservice = new NachrichtenSoapClient())
                {
                    // The key is built before the status is checked, so GenerateGuid is called
                    // even when no news are requested afterwards.
                    string key = GetKey(webservice);
                    string sendsInfocenterTest = CommandArguments.Instance.Contains(CommandArgumentsConsts.InfoCenterTest) ? "1" : "0";
                    var sb = new StringBuilder();

                    // Joins the non-empty ids with ';' and then cuts off the trailing separator:
                    // for the ids "a", "" and "b", the builder holds "a;b;" and the string sent is
                    // "a;b". A null sequence throws and ends in the outer catch.
                    foreach (var id in messageIds)
                    {
                        if (!string.IsNullOrEmpty(id))
                        {
                            sb.Append(id + ";");
                        }
                    }

                    var alreadyReadMessages = sb.ToString();
                    if (!string.IsNullOrEmpty(alreadyReadMessages)) 
                    {
                        alreadyReadMessages = alreadyReadMessages.Remove(alreadyReadMessages.Length - 1, 1);
                    }
                    

                    // GetStatus returns an empty string on connection failures, so any status
                    // other than "Working" leaves the empty table and skips the request.
                    if (GetStatus(webservice).Equals("Working"))
                    {
                        string blz, bankname, bic, rechenzentrum, bankengruppe, betrifftKonteneinrichtung, zugangsart, kontoart, hbciVersion, adresse, sicherheitsFunktion, abweichenderSaldo, kontoAktiv;
                        // Each of these outputs is a ';'-separated list with one entry per
                        // account, or a single entry for a BankParameter.
                        FillWebserviceParameterValues(bankLoginInfosOrKonten, out blz, out bankname, out bic, out rechenzentrum, out bankengruppe, out betrifftKonteneinrichtung, out zugangsart, out kontoart, out hbciVersion, out adresse, out sicherheitsFunktion, out abweichenderSaldo, out kontoAktiv);

                        // The zzz specifier on a DateTime writes the local system's UTC offset,
                        // even though the time itself is taken from UtcNow.
                        string clientTimeUtc = string.Format(CultureInfo.InvariantCulture, "{0:yyyMMddTHHmmsszzz}", DateTime.UtcNow);
                        var betaEnte = CommandArguments.Instance.Contains(CommandArgumentsConsts.BetaEnte) ? "1" : "0";
                        var activationDuration = LicenseService.CheckActivationDuration.ToString();
                        var isBankingAllowed = LicenseService.CheckIfBankingAllowed(true) ? "1" : "0";

                        string abo;
                        // The order of the checks matters: Professional status wins even during a
                        // trial, a trial wins over Silver, and everything else is sent as "AG".
                        if (LicenseService.AboStatus == RendazoDrmAboStatus.Professional)
                        {
                            abo = "AGV";
                        }
                        else if (LicenseService.IsTrial)
                        {
                            abo = "TRIAL";
                        }
                        else if (LicenseService.AboStatus == RendazoDrmAboStatus.Silver)
                        {
                            abo = "AGoV";
                        }
                        else
                        {
                            abo = "AG";
                        }

                        // The arguments are positional, so their order must match the parameter
                        // list of the web service operation exactly.
                        newsTable = webservice.HoleNachrichtenDalraNex(
                                key,
                                product,
                                produktsubtype,
                                LicenseService.ProduktConfig.EditionAltesIC, 
                                abo,
                                LicenseService.WKZ,
                                "",
                                "",
                                osversion,
                                alreadyReadMessages,
                                clientVersion,
                                letsTradeVersionInfo != null ? letsTradeVersionInfo.FileVersion : string.Empty,
                                adapterVersionInfo != null ? adapterVersionInfo.FileVersion : string.Empty,
                                ddbaVersionInfo != null ? ddbaVersionInfo.FileVersion : string.Empty,
                                sendsInfocenterTest,
                                "0",
                                blz,
                                bankname,
                                bic,
                                bankengruppe,
                                rechenzentrum,
                                betrifftKonteneinrichtung,
                                zugangsart,
                                kontoart,
                                hbciVersion,
                                adresse,
                                sicherheitsFunktion,
                                abweichenderSaldo,
                                kontoAktiv,
                                "",
                                "",
                                betaEnte,
                                alleNachrichtenFuerDerivat ? "1" : "0",
                                LicenseService.ProduktConfig.Partner,
                                clientTimeUtc,
                                "",
                                LicenseService.LtGuid,
                                ProgrammEinstellungen.DBGuid,
                                activationDuration,
                                testDateiname ?? string.Empty,
                                isBankingAllowed,
                                LicenseService.Unlimited ? bool.TrueString : bool.FalseString,
                                string.Empty);
                    }
                }


                foreach (DataRow row in newsTable.Rows)
                {
                    // Column 8 holds the end date and column 9 the days to show; an empty cell
                    // counts as no value. A cell that does not unbox to DateTime? or int? throws.
                    // That row is logged and keeps its original value, and the remaining rows are
                    // still processed.
                    try
                    {
                        //Info - Ende berechnen
                        row[8] = GetNewsDateTo(row.IsNull(8) ? null : (DateTime?)row[8], row.IsNull(9) ? null : (int?)row[9]);

                    }
                    catch (Exception ex)
                    {
                        DefaultLogging.LogExceptionMessage(string.Format("Exception in '{0}.{1}' ! Ex = {2}",
                               MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType, ex));

                    }
                }

                // Every row has now been passed through GetNewsDateTo, apart from rows whose
                // conversion threw.
                return newsTable;
            }
            catch (Exception ex)
            {
                // An exception after the web service call still returns the received table, with
                // any rows not yet processed left as they came.
                DefaultLogging.Log(ex);
                return newsTable;
            }
        }

        /// <summary>
        /// Berechnet das Datum, bis zu dem der Newseintrag angezeigt wird.
        /// </summary>
        internal static DateTime GetNewsDateTo(DateTime? dateTo, int? daysToShow)
        {
            // A missing end date means the entry is shown indefinitely. A positive daysToShow can
            // only move the end date earlier, never later. Example: an end date 30 days ahead with
            // daysToShow 7 gives today plus 7 days, while daysToShow 40 keeps the original date.
            // Zero, negative or null values are ignored.
            try
            {
                if (dateTo == null)
                {
                    return DateTime.MaxValue;
                }

                if (daysToShow != null && daysToShow > 0)
                {
                    // DateTime.Today has no time part, so the computed limit is midnight of the
                    // target day.
                    var showUntilDate = DateTime.Today.AddDays(daysToShow.Value);
                    if (showUntilDate < dateTo)
                    {
                        dateTo = showUntilDate;
                    }
                }

                return dateTo.Value;
            }
            catch (Exception ex)
            {
                DefaultLogging.LogExceptionMessage(string.Format("Exception in '{0}.{1}' ! Ex = {2}", MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType, ex));
                // Reached when AddDays leaves the DateTime range, for a very large daysToShow, so
                // the entry then counts as shown indefinitely.
                return DateTime.MaxValue;
            }
        }

        /// <summary>
        ///     Ermittelt die Parameterwerte für die Webserviceanfrage.
        /// </summary>
        private void FillWebserviceParameterValues(object bankLoginInfosOrKonten, out string blz, out string bankname, out string bic, out string rechenzentrum, out string bankengruppe, out string betrifftKonteneinrichtung, out string zugangsart, out string kontoart, out string hbciVersion, out string url, out string sicherheitsFunktion, out string abweichenderSaldo, out string kontoAktiv)
        {
            // Every output starts empty, so an argument that is neither a Konto sequence nor a
            // BankParameter sends all parameters as empty strings. Each account appends exactly
            // one ';'-terminated entry to every output, so entries at the same position belong
            // together. For two accounts with bank codes A and B, blz becomes "A;B;" and
            // rechenzentrum becomes ";;". Unlike the message id list, the trailing separator is
            // kept.
            try
            {
                blz = string.Empty;
                bankname = string.Empty;
                bic = string.Empty;
                rechenzentrum = string.Empty;
                bankengruppe = string.Empty;
                zugangsart = string.Empty;
                kontoart = string.Empty;
                hbciVersion = string.Empty;
                url = string.Empty;
                sicherheitsFunktion = string.Empty;
                kontoAktiv = string.Empty;
                abweichenderSaldo = string.Empty;
                betrifftKonteneinrichtung = string.Empty;

                // The as casts decide the branch; a Konto sequence is checked first.
                var kontoList = bankLoginInfosOrKonten as IEnumerable<Konto>;
                var bankParameter = bankLoginInfosOrKonten as BankParameter;

                if (kontoList != null)
                {
                    // The sequence is materialized once before the loop.
                    var konten = kontoList.ToList();
                    foreach (var konto in konten)
                    {
                        blz += konto.GetBlzSafe() + ";";
                        bankname += (konto.Bank != null ? konto.Bank.Bankname : string.Empty) + ";";
                        bic += (konto.BIC ?? string.Empty) + ";";
                        rechenzentrum += ";";
                        bankengruppe += ";";
                        zugangsart += konto.GetLtAccessType().WebserviceDescription + ";";

                        // Accounts without a type or without an account type still add an empty
                        // entry, which keeps the positions aligned with the other lists.
                        if (konto.Kontotyp != null && konto.Kontotyp.AccountType != null)
                        {
                            // von Type  " - Typ von eurer Konfiguration enum kt"
                            string value;
                            if (_accountTypeDictionary.TryGetValue(konto.Kontotyp.AccountType, out value))
                            {
                                kontoart += value + ";";
                            }
                            else
                            {
                                kontoart += string.Empty + ";";
                            }
                        }
                        else
                        {
                            kontoart += string.Empty + ";";
                        }

                        //Abfrage-String

                        var contact = konto.GetLtContact();
                        // Without a contact, the three connection-related lists still get their
                        // separator so that positions stay aligned.
                        if (contact != null)
                        {
                            url += (contact.CommAdress ?? string.Empty) + ";";
                            // The active TAN method is read from the banking adapter for this
                            // contact and sent as the security function.
                            var activeTanMethod = LetsTradeApp.Instance.GetAdapter().GetActiveTanMethod(contact, null);
                            sicherheitsFunktion += (activeTanMethod ?? string.Empty) + ";";
                            hbciVersion += (contact.HBCIVersion ?? string.Empty) + ";";
                            // The contact is disposed only after the last of its values has been
                            // read.
                            contact.Dispose();
                        }
                        else
                        {
                            url += ";";
                            sicherheitsFunktion += ";";
                            hbciVersion += ";";
                        }

                        // Accounts that already exist are always reported with "False" here, while
                        // a BankParameter reports its own flag.
                        betrifftKonteneinrichtung += "False;";

                        abweichenderSaldo += string.Empty + ";";

                        kontoAktiv += string.Empty + ";";
                    }
                }
                else if (bankParameter != null)
                {
                    // For a BankParameter each list holds exactly one entry. A null ZugangsArt
                    // becomes an empty entry, because string concatenation treats null as empty.
                    blz += (bankParameter.BankCode ?? string.Empty) + ";";
                    bankname += (bankParameter.Bankname ?? string.Empty) + ";";
                    bic += (bankParameter.Bic ?? string.Empty) + ";";
                    rechenzentrum += ";";
                    bankengruppe += ";";
                    zugangsart += (bankParameter.ZugangsArt) + ";";

                    // von Type  " - Typ von eurer Konfiguration enum kt"
                    string value;
                    if (_accountTypeDictionary.TryGetValue(bankParameter.AccountType, out value))
                    {
                        kontoart += value + ";";
                    }
                    else
                    {
                        kontoart += string.Empty + ";";
                    }
                    //Abfrage-String
                    url += (bankParameter.Url ?? string.Empty) + ";";
                    hbciVersion += (bankParameter.HbciVersion ?? string.Empty) + ";";
                    // No TAN method can be determined without an account contact, so the security
                    // function stays empty.
                    sicherheitsFunktion += string.Empty + ";";
                    abweichenderSaldo += string.Empty + ";";

                    kontoAktiv += string.Empty + ";";
                    // The bool is concatenated through ToString, which sends "True;" or "False;".
                    betrifftKonteneinrichtung += bankParameter.Kontoeinrichtung + ";";
                }
            }
            catch (Exception ex)
            {
                // Any failure resets all outputs to empty strings, so lists with only some
                // accounts filled in are never returned.
                DefaultLogging.Log(ex);
                blz = string.Empty;
                bankname = string.Empty;
                bic = string.Empty;
                rechenzentrum = string.Empty;
                bankengruppe = string.Empty;
                zugangsart = string.Empty;
                kontoart = string.Empty;
                hbciVersion = string.Empty;
                url = string.Empty;
                sicherheitsFunktion = string.Empty;
                kontoAktiv = string.Empty;
                abweichenderSaldo = string.Empty;
                betrifftKonteneinrichtung = string.Empty;
            }
        }

        /// <summary>
        /// Den Status des Webservice ermitteln.
        /// </summary>
        private string GetStatus(NachrichtenSoapClient webservice)
        {
            // Converts the status enum into the string that GetNews compares against; only
            // "Working" allows the news request.
            try
            {
                var status = webservice.HoleInfocenterStatus("DalraNex");

                switch (status)
                {
                    case InfocenterStatus.Working:
                        return "Working";
                    case InfocenterStatus.Error:
                        return "Error";
                    case InfocenterStatus.CriticalError:
                        return "CriticalError";
                    case InfocenterStatus.SilentError:
                        return "SilentError";
                    case InfocenterStatus.SilentCriticalError:
                        return "SilentCriticalError";
                    default:
                        return "GetStatusFail";
                }
            }
            catch (FaultException) // wird geworfen wenn keine http-Verbindung, da V2.0...
            {
                return string.Empty;
            }
            catch (EndpointNotFoundException) // wird geworfen wenn keine https-Verbindung, da V3.0...
            {
                return string.Empty;
            }
            catch (Exception ex)
            {
                // Any other failure is logged and also returns an empty string.
                DefaultLogging.Log(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Key aufbauen zur Webserviceanfrage.
        /// </summary>
        private string GetKey(NachrichtenSoapClient webservice)
        {
            // Derives the request key from a GUID generated by the web service. Starting at index
            // 3, the first digit greater than 2 gives a repeat count n, and the modified GUID text
            // is concatenated n times. Example: if that digit is 5, five copies are joined before
            // hashing. With no such digit, n stays 0 and an empty input is hashed. The MD5 hash is
            // written as lowercase hex, giving 32 characters.
            try
            {
                string target = string.Empty;

                try
                {
                    string temp = webservice.GenerateGuid();

                    // The replacement changes both the text that gets repeated and its bytes, so
                    // the hash depends on it.
                    temp = temp.Replace('-', '¿');
                    var n = 0;

                    for (int i = 3; i < temp.Length; i++)
                    {
                        // char.IsNumber also accepts Unicode numeric characters other than 0 to 9.
                        // If Convert.ToInt32 cannot parse such a character, the inner catch
                        // returns target unchanged.
                        if (char.IsNumber(temp[i]))
                        {
                            if (Convert.ToInt32(temp[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture) > 2)
                            {
                                n = Convert.ToInt32(temp[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                                break;
                            }
                        }
                    }

                    for (int i = 0; i < n; i++)
                    {
                        target = target + temp;
                    }

                    // Encoding.Default depends on the platform and system code page, so the bytes
                    // produced for the replacement character can differ between machines.
                    var bytes = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.Default.GetBytes(target));
                    var sb = new StringBuilder();

                    for (int i = 0; i < bytes.Length; i++)
                    {
                        // The x2 format writes two lowercase hex digits per byte, so the 16-byte
                        // MD5 hash becomes 32 characters.
                        sb.Append(bytes[i].ToString("x2", CultureInfo.InvariantCulture));
                    }

                    target = sb.ToString();
                }
                catch
                {
                    // Returns target as it stands when the failure happened: empty if GenerateGuid
                    // or the digit search failed, or the repeated unhashed text if hashing failed.
                    return target;
                }

                return target;
            }
            catch (Exception ex)
            {
                DefaultLogging.Log(ex);
                return string.Empty;
            }
        }
    }
}
