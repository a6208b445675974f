/*
 * Runs the news service end to end. NewsServer starts an external NewsServer.exe on the port of
 * the first configured client endpoint and stops it on dispose; it serves a messages file that
 * WriteMessages writes into the test data folder. The tests query through InfocenterManager
 * directly and through its background-worker and task wrappers, then check which messages are
 * stored, updated or only returned. The last test gathers the client and bank-access data that
 * CollectData collects, with a bank contact registered in the static LtContacts list for the
 * length of the test.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel.Configuration;
using System.Threading;
using System.Threading.Tasks;
using LT5Banking.Interface;
using Newtonsoft.Json.Linq;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.LetsTrade.Constanten;
using Rendazo.DalraNex.Services.Configurations.Einstellungen;
using Rendazo.DalraNex.Services.Infocenter;
using Rendazo.DalraNex.Services.NewsCenter;
using Rendazo.DalraNex.Services.PocoEntities;
using Xunit;

namespace Rendazo.DalraNex.Services.Tests
{
    /// <summary>The news service stand-in, started on the port of the configured endpoint with a messages file.</summary>
    public sealed class NewsServer : IDisposable
    {
        /// <summary>
        /// The server process; its input and output are redirected so the start can be awaited and
        /// the stop signalled.
        /// </summary>
        private readonly Process _process;

        /// <summary>
        /// Runs once before the first NewsServer is built, and every query test builds one before
        /// querying.
        /// </summary>
        static NewsServer()
        {
            // Mono's WCF finds the configured contract by scanning the types of every loaded assembly, which fails on
            // those holding WPF types (Mono has no PresentationFramework); it is handed the contract in its cache.
            Type configUtil = typeof(System.ServiceModel.ChannelFactory).Assembly.GetType("System.ServiceModel.Configuration.ConfigUtil");
            // Every lookup is null-conditional: where the type or field does not exist, cache
            // stays null and nothing is added.
            var cache = configUtil?.GetField("cached_named_config_types", BindingFlags.Static | BindingFlags.NonPublic)?.GetValue(null) as IList;
            if (cache != null)
            {
                Type named = configUtil.Assembly.GetType("System.ServiceModel.Configuration.NamedConfigType");
                // Passing true allows a non-public constructor.
                object entry = Activator.CreateInstance(named, true);
                // The enum type is reachable only by reflection, so the value named Contract is
                // parsed from the property's own type.
                named.GetProperty("Category").SetValue(entry, Enum.Parse(named.GetProperty("Category").PropertyType, "Contract"));
                named.GetProperty("Name").SetValue(entry, "NewsCenter.NachrichtenSoap");
                named.GetProperty("Type").SetValue(entry, typeof(NachrichtenSoap));
                cache.Add(entry);
            }
        }

        public NewsServer(string messagesFile)
        {
            var client = (ClientSection)ConfigurationManager.GetSection("system.serviceModel/client");
            // Taking the port from the client configuration keeps server and client on the same
            // endpoint.
            int port = client.Endpoints[0].Address.Port;
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NewsServer.exe");
            // Under Mono the exe is started through the mono command with its path as the first
            // argument; the port and the quoted messages file follow.
            bool mono = Type.GetType("Mono.Runtime") != null;
            _process = Process.Start(new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + port + " \"" + messagesFile + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            // Reading the first output line blocks until the server reports it is listening, so no
            // query runs before it is ready.
            Assert.StartsWith("listening on http://127.0.0.1:" + port, _process.StandardOutput.ReadLine());
        }

        public void Dispose()
        {
            // Closing its input is the stop signal; if the process has not exited after ten
            // seconds it is killed.
            _process.StandardInput.Close();
            if (!_process.WaitForExit(10000))
            {
                _process.Kill();
            }
            _process.Dispose();
        }
    }

    [Collection("Start")]
    public class InfocenterTests
    {
        /// <summary>
        /// Bekannt is stored before the query in the first test, Neu1 and Neu2 are plain new
        /// messages, and Bank is sent only for its bank code. The fifth message belongs to another
        /// product and is expected never to come back.
        /// </summary>
        private const string Bekannt = "0f7c2a52-6a4e-4d0f-9d55-1a2b3c4d5e01";
        private const string Neu1 = "0f7c2a52-6a4e-4d0f-9d55-1a2b3c4d5e02";
        private const string Neu2 = "0f7c2a52-6a4e-4d0f-9d55-1a2b3c4d5e03";
        private const string Bank = "0f7c2a52-6a4e-4d0f-9d55-1a2b3c4d5e04";

        private static string WriteMessages(TestData data)
        {
            string file = Path.Combine(data.Folder, "Nachrichten.xml");
            // The Status element gives the product's state; each message carries its ID and
            // optional validity, days to show, priority, bank code and product.
            File.WriteAllText(file, $@"<Nachrichten>
  <Status Produkt=""DalraNex"">{InfocenterStatus.Working}</Status>
  <Nachricht ID=""{Bekannt}"" Von=""2026-01-01T00:00:00"" Prioritaet=""2"">Neuer Text</Nachricht>
  <Nachricht ID=""{Neu1}"" Von=""2026-02-01T00:00:00"" Bis=""2099-12-31T00:00:00"" TageAnzeigen=""7"" Prioritaet=""1"">Willkommen bei %Produkt%</Nachricht>
  <Nachricht ID=""{Neu2}"">Zweite Nachricht</Nachricht>
  <Nachricht ID=""{Bank}"" BLZ=""12345678"">Hinweis Ihrer Bank</Nachricht>
  <Nachricht ID=""0f7c2a52-6a4e-4d0f-9d55-1a2b3c4d5e05"" Produkt=""Anderes"">Nicht fuer uns</Nachricht>
</Nachrichten>");
            return file;
        }

        [Fact]
        public void RefreshStoresNewMessagesUpdatesKnownOnesAndSurvivesAnUnreachableServer()
        {
            using (var data = new TestData())
            {
                var uow = DataProviderContainer.DefaultUnitOfWork;
                // The stored default text is no message of the service: it leaves the others to be saved and updated.
                uow.GetRepository<Info>().Add(new Info { MessageID = "DefaultText", MessageText = "Keine Nachrichten", Show = 1 });
                // Its old text and priority 5 must be replaced by the server's values.
                uow.GetRepository<Info>().Add(new Info { MessageID = Bekannt, MessageText = "Alter Text", Priority = 5, Show = 1 });
                // The stored accounts' banks are sent along, so the news of their bank come too.
                uow.GetRepository<Konto>().Add(new Konto { Kontoname = "Giro", BLZ = "12345678" });
                uow.Save();
                var manager = new InfocenterManager();

                using (new NewsServer(WriteMessages(data)))
                {
                    // Known messages are left out by the server unless all are asked for.
                    Assert.Equal(3, manager.Query(false, null, true, null, null).NewOne);
                    // Asked for all, the four messages for this product and bank come back, none
                    // of them new because the first query stored them.
                    var result = manager.Query(true, null, true, null, null);
                    Assert.Equal(0, result.NewOne);
                    Assert.Equal(new[] { Bekannt, Neu1, Neu2, Bank }, result.ReceivedMessages.Select(i => i.MessageID));
                }

                // A separate unit of work reads back what was stored.
                var infos = DataProviderContainer.UnitOfWorkProvider.GetUnitOfWork("Pruefen").GetRepository<Info>().GetAll().ToDictionary(i => i.MessageID);
                // The default text plus the four received messages.
                Assert.Equal(5, infos.Count);
                Assert.Equal("Neuer Text", infos[Bekannt].MessageText);
                Assert.Equal(2, infos[Bekannt].Priority);
                Assert.Equal(new DateTime(2026, 1, 1), infos[Bekannt].DateFrom);
                // The %Produkt% placeholder is filled with the product name.
                Assert.Equal("Willkommen bei DalraNex", infos[Neu1].MessageText);
                // The end date is shortened to the days to show.
                Assert.Equal(DateTime.Today.AddDays(7), infos[Neu1].DateTo);
                // A message without attributes is stored as shown.
                Assert.Equal(1, infos[Neu2].Show);

                // The server is gone: an empty result, no throw.
                var leer = manager.Query(true, null, true, null, null);
                Assert.Empty(leer.ReceivedMessages);
                Assert.Equal(0, leer.NewOne);
            }
        }

        [Fact]
        public void BackgroundQueryStoresTheNewMessages()
        {
            using (var data = new TestData())
            using (new NewsServer(WriteMessages(data)))
            using (var wrapper = new InfocenterBackgroundworkerWrapper(new InfocenterManager()))
            {
                // Raised when the run starts and again when it has ended (the status-bar notice needs WPF).
                var fertig = new CountdownEvent(2);
                // Each raise of IsBusyChanged counts down once.
                wrapper.IsBusyChanged += (s, e) => fertig.Signal();
                wrapper.QueryAsync(false, null);
                // Wait returns false after 30 seconds without both signals, which fails the test.
                Assert.True(fertig.Wait(30000));
                var infos = DataProviderContainer.UnitOfWorkProvider.GetUnitOfWork("Pruefen").GetRepository<Info>().GetAll();
                // Nothing is stored beforehand and no account names the bank code, so only the
                // three messages without a bank code arrive; the IDs sort by their last digits.
                Assert.Equal(new[] { Bekannt, Neu1, Neu2 }, infos.Select(i => i.MessageID).OrderBy(i => i));
            }
        }

        [Fact]
        public async Task BankQueryReturnsTheBanksNewsWithoutSaving()
        {
            using (var data = new TestData())
            using (new NewsServer(WriteMessages(data)))
            using (var wrapper = new InfocenterTaskWrapper(new InfocenterManager()))
            {
                // The bank code matches the bank message, which comes along with the three others.
                var bankParameter = new NewsCenterService.BankParameter { BankCode = "12345678", AccountType = AccountType.Giro, Kontoeinrichtung = true };
                var infos = (await wrapper.QueryAsync(bankParameter)).ToList();
                Assert.Contains(infos, i => i.MessageID == Bank && i.MessageText == "Hinweis Ihrer Bank");
                Assert.Equal(4, infos.Count);
                // The four messages are only returned; the Info table stays empty.
                Assert.Empty(DataProviderContainer.DefaultUnitOfWork.GetRepository<Info>().GetAll());
            }
        }

        [Fact]
        public void CollectDataGathersClientAndBankAccessData()
        {
            using (var data = new TestData())
            {
                var uow = DataProviderContainer.DefaultUnitOfWork;
                // Registered under the Giro account's bank code; of its two transactions only the
                // supported one is expected in the output.
                var contact = new LtContact { BankCode = "12345678", CommAdress = "https://fints.bank.example/", HBCIVersion = "300", AccessTypeName = "FinTS", AccessTypeCode = "HBCI" };
                contact.Transactions.Add("Ueberweisung", true);
                contact.Transactions.Add("Dauerauftrag", false);
                // LtContacts is static, so the finally block clears it for the following tests.
                LtContacts.Add(contact);
                try
                {
                    var giro = new Kontotyp { Bezeichnung = "Girokonto", AccountType = AccountType.Giro };
                    uow.GetRepository<Kontotyp>().Add(giro);
                    uow.GetRepository<Konto>().Add(new Konto { Kontoname = "Giro", BLZ = "12345678", BIC = "BANKDEFFXXX", Kontotyp = giro, TANMedium = "pushTAN" });
                    // An account without a bank code, used to check the offline entry.
                    uow.GetRepository<Konto>().Add(new Konto { Kontoname = "Bar", Kontotyp = giro });
                    uow.GetRepository<ErrorReport>().Add(new ErrorReport { TrackingID = Neu1 });
                    // Only the tracking ID that parses as a GUID is sent; this one is skipped.
                    uow.GetRepository<ErrorReport>().Add(new ErrorReport { TrackingID = "keine GUID" });
                    uow.GetRepository<Info>().Add(new Info { MessageID = Bekannt });
                    uow.Save();
                    var manager = DataProviderContainer.Resolve<IInfocenterDataManager>();

                    // The host sets the user's GUID; without it there is no client data.
                    ProgrammEinstellungen.UserGuid = string.Empty;
                    Assert.Throws<FormatException>(() => manager.CollectData());
                    ProgrammEinstellungen.UserGuid = Neu2;
                    manager.CollectData();

                    Assert.Equal(new Guid(Neu2), manager.ClientInfo_UserId);
                    // The ID of the stored Info is reported as received.
                    Assert.Equal(new[] { new Guid(Bekannt) }, manager.ClientInfo_ReceivedMessages);
                    Assert.Equal("AG", manager.RendazoDrm_SubscriptionStatus);
                    Assert.Equal("Standard", manager.ProductInfo_Edition);
                    // The first plugin entry is JSON holding the error-report IDs and one
                    // bank-access item per account.
                    var lt = JObject.Parse(manager.InfoCenterPlugins[0]);
                    Assert.Equal(new[] { Neu1 }, lt["ErrorReportingIds"].Select(t => (string)t));
                    var banken = lt["BankAccessItems"];
                    Assert.Equal("https://fints.bank.example/", (string)banken[0]["Url"]);
                    Assert.Equal("FinTS", (string)banken[0]["AccessType"]);
                    Assert.Equal(new[] { "Ueberweisung" }, banken[0]["SupportedGvs"].Select(t => (string)t));
                    // CollectData disposes the bank contact it used.
                    Assert.True(contact.Disposed);
                    // An account without a bank contact is sent offline, without address or transactions.
                    Assert.Null((string)banken[1]["Url"]);
                    Assert.Equal("Offline", (string)banken[1]["AccessType"]);
                    Assert.Empty(banken[1]["SupportedGvs"]);
                }
                finally
                {
                    LtContacts.Clear();
                }
            }
        }
    }
}
