/*
 * Collects application-wide values: display texts, fixed link targets, regular-expression patterns
 * and character sets for banking input, ruleset and command keys, and switches read from the
 * command line or from configuration. Members written with an initializer, such as PerformanceLog,
 * are evaluated once when the class is first used. Members with a getter body, such as DebugZe,
 * query CommandArguments again on every read. DefaultFolderName and DefaultKontoauszugFolderName
 * are the only members backed by stored configuration.
 */
namespace Rendazo.DalraNex.Services
{
  using Rendazo.DalraNex.Services.Base;
  using Rendazo.DalraNex.Services.Configurations;

  public class DalraNexKonstanten
  {
    #region Konstanten
    public const string KEIN_STANDARD_KONTO = "-- kein Standardkonto ausgewählt --";
    public const string FreierUserFilter = "Freier Filter";
    /// <summary>
    /// Same text as FreierUserFilter, so comparing a string against either constant cannot tell the
    /// two apart.
    /// </summary>
    public const string FreierZeitraumFilter = "Freier Filter";

    public const string AlleKonten = "Alle Konten";
    public const string AlleKontotypen = "Alle Kontotypen";
    public const string AlleEintraege = "Alle Einträge";
    public const string GesamterZeitraum = "Gesamter Zeitraum";
    public const string Trennlinie = "-- Trennlinie --";

    public const string AusgleichsbuchungVwz = "Automatische Ausgleichsbuchung";

    /// <summary>
    /// Uses %1 to %7 placeholders rather than the {0} style of ShopBewertung and KundenFeedback, so
    /// string.Format leaves these placeholders untouched.
    /// </summary>
    public const string UmfrageDeinstallationTemplate = "https://redirect.vendor.example/redirect.php?pid=0&Product=%1&Titel=%2&Wkz=%3&RT=%4&NT=%5&SC=%6&VKZ=%7";
    public const string AGVHinweisUrl = "https://shop.vendor.example/shop?prod=";
    public const string ForumUrl = "https://www.vendor.example/go/265";
    public const string SupportUrl = "https://www.vendor.example/go/1418?kb=";
    public const string ShopBewertung = "https://www.vendor.example/go/403?kdnr={0}&kb={1}&trgt={2}";
    public const string KundenFeedback = "https://www.vendor.example/go/404?kdnr={0}&kb={1}";
    public const string DatenschutzUrl = @"https://www.vendor.example/go/6831";

    /// <summary>
    /// Not anchored, so IsMatch also succeeds on text that merely contains a match. A match needs
    /// at least 15 characters (2+2+4+7) and can reach 31 through the trailing optional group.
    /// </summary>
    public const string IbanRegExPattern = @"[a-zA-Z]{2}[0-9]{2}[a-zA-Z0-9]{4}[0-9]{7}([a-zA-Z0-9]?){0,16}";
    /// <summary>
    /// Matches 8 characters, or 11 with the optional group; it is likewise unanchored.
    /// </summary>
    public const string BicRegExPattern = @"[a-zA-Z]{4}[a-zA-Z]{2}[a-zA-Z0-9]{2}([a-zA-Z0-9]{3})?";

    public static string SignatureCheckFaild
    {
      get
      {
        return "Die Signaturprüfung der Bankking-Komponente ist fehlgeschlagen";
      }
    }

    /// <summary>
    /// A character-class body without brackets, exposed through BankingCharacter so it can be
    /// embedded in another class. BankingCharacterForTransactions repeats the same set inside a
    /// negated class, so a change here must also be made there.
    /// </summary>
    private const string Banking = @"a-zA-Z0-9\säöüÄÖÜß&$%+'/*.,-";
    public const string BankNichtHinterlegt = "nicht hinterlegt";

    public const string HbciChipkarteContainsString = "Chipkarte";
    public const string HbciDateiContainsString = "File";

    public static string SupportAnfrageUrl
    {
      get
      {
        return "https://www.vendor.example/go/14954";
      }
    }

    public static string PinFAQUrl
    {
      get
      {
        return "https://www.vendor.example/go/14956";
      }
    }

    #region Ruleset Strings
    public const string RULESET_BANKLOGIN = "BankLogin";
    public const string RULESET_BANKPARAMETER = "BankParameter";
    public const string RULESET_OFFLINE_KONTONUMMER = "Kontonummer";
    public const string RULESET_HBCI_CONTACT = "HBCIKontakt";
    #endregion

    /// <summary>
    /// Anchored only at the end, so IsMatch succeeds for any input containing a character other
    /// than a line break, and fails on empty input.
    /// </summary>
    public const string REGEX_MINIMUM_ONE_CHARACTER = @".{1,}$";
    /// <summary>
    /// Also anchored only at the end: "AB1234" matches through its trailing digits, and eleven
    /// digits still match on their last ten.
    /// </summary>
    public const string REGEX_KONTONUMMER = @"\d{1,10}$";
    public static string BankingCharacter
    {
      get
      {
        return Banking;
      }
    }

    public static string BankingCharacterForTransactions
    {
      get
      {
        // A negated class, so each match is a single character outside the banking set.
        return @"[^a-zA-Z0-9\säöüÄÖÜß&$%+'/*.,-]";
      }
    }
    public static string BuchstabenUndZahlen
    {
      get
      {
        return @"[^a-zA-Z0-9]";
      }
    }

    public static string IbanBicCharacter
    {
      get
      {
        return @"a-zA-Z0-9";
      }
    }

    public static string SepaCharacterForTransactions
    {
      get
      {
        // Compared with the banking set, this adds ( ) : and ? but drops & $ % and *.
        return @"[^a-zA-Z0-9\säöüÄÖÜß()+'/.,:?-]";
      }
    }

    public const string AW_KAG_BARMITTEL = "Barmittel";
    public const string AW_KAG_VERBINDLICHKEITEN = "Verbindlichkeiten";
    public const string AW_KAG_SONDERKONTEN = "Sonderkonten";
    public const string AW_KAG_GELDANLAGE = "Geldanlage";
    public const string AW_KAG_DEPOTS = "Depots";

    public const string MG_EDITION_PROFESSIONAL = "Professional";
    public const string MG_EDITION_STANDARD = "Standard";

    public static bool DebugZe
    {
      get
      {
        return CommandArguments.Instance.Contains(CommandArgumentsConsts.DebugZE);
      }
    }

    public const string HAUSWAEHRUNG_DEFAULT = "EUR";

    #region Archivwege
    /// <summary>
    /// A mutable static shared across the process, which holds -1 until something assigns it.
    /// </summary>
    public static int LastDokumentOrdner { get; set; } = -1;
    #endregion

    public const string PUNKTEKONTO_KUERZEL = "PKT";

    public static bool WBTest
    {
      get
      {
        return CommandArguments.Instance.Contains(CommandArgumentsConsts.WBTest);
      }
    }

    public static bool KtSpecLog
    {
      get
      {
        return CommandArguments.Instance.Contains(CommandArgumentsConsts.KtSpecLog);
      }
    }

    public static bool ZeSpecLog
    {
      get
      {
        return CommandArguments.Instance.Contains(CommandArgumentsConsts.ZeSpecLog);
      }
    }

    public const string MAIN_ICON_URI = "pack://application:,,,/MG_MAINICON.ico";

    public const string DALRANEX_INIFILENAME = "MG.ini";

    public static bool UseNumericArgumentOnAxisX { get; } = CommandArguments.Instance.GetBoolParam(CommandArgumentsConsts.UseNumericArgumentOnAxisX, true);

    public const string SUCHERGEBNIS = "Suchergebnisse";

    public const string FEHLENDE_DOKUMENTE = "Fehlerhafte Dateizuordnung";

    public const string ExecuteKernelRecipientRule = "ExecuteKernelRecipientRule";

    public const string CREATE_MULTI_DEBIT = "CreateMultiDebit";

    public const string BuchungslisteOeffnenForHtmlCommand = "BuchungslisteOffnen";

    public const string AuswertungAnpassenLink = "AUSWERTUNGANPASSEN";
    public const string AuswertungAnpassenLinkNewAccount = "AUSWERTUNGANPASSENKONTO";
    public const string AuswertungAnpassenLinkFilter = "AUSWERTUNGANPASSENFILTER";
    public const string AuswertungAnpassenLinkNewBuchung = "AUSWERTUNGANPASSENBUCHUNG";

    public const string KategorienameUmbuchungOhneGegenkonto = "Umbuchung ohne Gegenkonto";

    public static bool PerformanceCpu { get; } = CommandArguments.Instance.GetBoolParam(CommandArgumentsConsts.PerformanceCpu, true);
    public static bool PerformanceLog { get; } = CommandArguments.Instance.GetBoolParam(CommandArgumentsConsts.PerformanceLog, false);
    public static int PerformanceMaxThreads { get; } = CommandArguments.Instance.GetIntParam(CommandArgumentsConsts.PerformanceMaxThreads, 99);
    public static int PerformanceThreads { get; } = CommandArguments.Instance.GetIntParam(CommandArgumentsConsts.PerformanceThreads, 0);
    public static bool PerformanceToStarter { get; } = CommandArguments.Instance.GetBoolParam(CommandArgumentsConsts.PerformanceToStarter, false);
    public static int PerformanceStopProgIdle { get; } = CommandArguments.Instance.GetIntParam(CommandArgumentsConsts.PerformanceStopProgIdle, 0);


    public static int PreloadWorkers { get; } = CommandArguments.Instance.GetIntParam(CommandArgumentsConsts.PreloadWorkers, 3);

    public static bool SqlCeCompactAfterImport { get; } = CommandArguments.Instance.Contains(CommandArgumentsConsts.SqlCeCompactAfterImport);

    public static int DbReorgEachXxClose { get; } = CommandArguments.Instance.GetIntParam(CommandArgumentsConsts.DbReorgEachXxClose, 10);

    public static bool PreviewDisableActiveX { get; } = CommandArguments.Instance.Contains(CommandArgumentsConsts.PreviewDisableActiveX);

    public static bool InternalPdfViewer { get; } = CommandArguments.Instance.Contains(CommandArgumentsConsts.InternalPdfViewer);

    public static bool ShowPdfPreviewOptions { get; } = CommandArguments.Instance.Contains(CommandArgumentsConsts.ShowPdfPreviewOptions);

    public static bool ShowTwainOptions
    {
      get
      {
        // Always true, independent of any command argument.
        return true;
      }
    }

    public const string Infocenter_Programmbefehl_mggfProgrammAktualisieren = "programmbefehl_mggfProgrammAktualisieren";
    public const string Infocenter_Programmbefehl_mggfLetsTradeAktualisieren = "programmbefehl_mggfLetsTradeAktualisieren";
    public const string Infocenter_Programmbefehl_mggfHilfeInfoDialog = "programmbefehl_mggfHilfeInfoDialog";
    public const string Infocenter_Programmbefehl_mggfHilfeSupportDialog = "programmbefehl_mggfHilfeSupportDialog";

    public static string DefaultFolderName
    {
      get
      {
        // Falls back to "Dokumente" when no value is stored; the setter writes into the database
        // scope of Config.
        return Config.GetStringProperty("Kontoverwaltung", "DefaultFolderName", "Dokumente");
      }
      set
      {
        Config.SetProperty(Config.Scope.Database, "Kontoverwaltung", "DefaultFolderName", value);
      }
    }

    public static string DefaultKontoauszugFolderName
    {
      get
      {
        return Config.GetStringProperty("Kontoverwaltung", "DefaultKontoauszugFolderName", "Banken");
      }
      set
      {
        Config.SetProperty(Config.Scope.Database, "Kontoverwaltung", "DefaultKontoauszugFolderName", value);
      }
    }

    public static bool DisableUpdateService { get; } = CommandArguments.Instance.Contains(CommandArgumentsConsts.DisableUpdateService);
    #endregion Konstanten

    public static string Wiso { get; } = "Wiso";

    public static int DEVISEN_FAKEACCOUNT_ID { get; } = -222222;

    public static int WERTPAPIERE_FAKEACCOUNT_ID { get; } = -111111;

    public static string SplitausgleichsbuchungsVwz { get; } = "Splitausgleichsbuchung";

    public static int CURRENT_STEUERJAHR { get; } = 2022;

    public static bool EnableBudgetPrognose { get; } = true;

    /// <summary>
    /// Evaluates exactly to 1.95583. Dividing two decimal literals keeps it a compile-time decimal
    /// constant without floating-point rounding.
    /// </summary>
    public const decimal WECHSELKURS_DEM_EUR = 195583M / 100000M;
    public static string MobseServer { get; } = CommandArguments.Instance.GetStringParam(CommandArgumentsConsts.MobseServer, false, string.Empty);
  }
}
