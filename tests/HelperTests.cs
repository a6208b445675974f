/*
 * Covers several small helpers: special-character cleanup of payment texts, command-line constants
 * and their defaults, and the file dialog's remembered folder. It also covers PIN and data
 * encryption and the XML round trip of panel settings. The class runs in the Start collection with
 * the other tests that share static state.
 */
using System;
using System.IO;
using Rendazo.DalraNex.Services.Classes;
using Xunit;

namespace Rendazo.DalraNex.Services.Tests
{
    [Collection("Start")]
    public class HelperTests
    {
        [Fact]
        public void PaymentTextIsCleanedForSepaAndOtherTransfers()
        {
            var remover = new SpecialCharacterRemover();
            const string text = "ÖL für Jürgen & Café (Rg. 7) #1";
            // With the SEPA flag set, & and # are dropped but parentheses stay; umlauts become two
            // letters and é becomes e.
            Assert.Equal("OEL fuer Juergen  Cafe (Rg. 7) 1", remover.ErsetzeSonderzeichen(text, 140, true));
            // Without the flag, & stays while parentheses and # are dropped.
            Assert.Equal("OEL fuer Juergen & Cafe Rg. 7 1", remover.ErsetzeSonderzeichen(text, 140, false));
            // The length cut comes after replacing: Straße becomes Strasse, 7 characters, and
            // cutting to 5 gives Stras.
            Assert.Equal("Stras", remover.ErsetzeSonderzeichen("Straße", 5, true));
            Assert.Equal(string.Empty, remover.ErsetzeSonderzeichen(string.Empty, 140, true));
            // Empty input stays empty and null stays null.
            Assert.Null(remover.ErsetzeSonderzeichen(null, 140, false));

            Assert.True(remover.ContainsSonderzeichen("Müller"));
            // Null and empty entries are skipped; parentheses and dots do not count as special,
            // while umlauts and # do.
            Assert.False(remover.ContainsSonderzeichen(new[] { string.Empty, null, "Mueller (Rg. 5)" }));
            Assert.True(remover.ContainsSonderzeichen(new[] { "Miete", "Rg. #5" }));
            // Colon, space and hyphen are removed, leaving only letters and digits.
            Assert.Equal("IBANDE1234", remover.EntferneSonderzeichen("IBAN: DE12-34"));
        }

        [Fact]
        public void ConstantsTakeTheirDefaultsWhenTheCommandLineLacksTheSwitches()
        {
            // The test runner passes none of the switches, so each constant shows its default.
            Assert.Equal(3, DalraNexKonstanten.PreloadWorkers);
            Assert.Equal(99, DalraNexKonstanten.PerformanceMaxThreads);
            Assert.Equal(10, DalraNexKonstanten.DbReorgEachXxClose);
            Assert.True(DalraNexKonstanten.UseNumericArgumentOnAxisX);
            Assert.False(DalraNexKonstanten.PerformanceLog);
            Assert.False(DalraNexKonstanten.DebugZe);
            Assert.Equal(string.Empty, DalraNexKonstanten.MobseServer);
        }

        [Fact]
        public void FileDialogRemembersAnExistingFolderOnly()
        {
            using (var data = new TestData())
            {
                FileDialog.InitialDir = data.Folder;
                Assert.Equal(data.Folder, FileDialog.InitialDir);
                FileDialog.InitialDir = Path.Combine(data.Folder, "fehlt");
                // A folder that does not exist is not kept; the documents folder is used instead.
                Assert.Equal(SpecialFolders.GetMyDocumentsDirectory(), FileDialog.InitialDir);
            }
        }

        [Fact]
        public void PinAndDataRoundTripWithTheDefaultKey()
        {
            var encryption = new Encryption();
            var pin = encryption.EncryptPin("12345");
            Assert.Equal("12345", encryption.DecryptPin(pin));
            // Two encryptions of the same PIN differ, so PINs can only be compared by decrypting
            // them.
            Assert.NotEqual(pin, encryption.EncryptPin("12345"));
            Assert.Equal(string.Empty, encryption.DecryptPin(encryption.EncryptPin(string.Empty)));
            var langePin = new string('7', 30);
            // Empty and 30-character PINs round-trip as well.
            Assert.Equal(langePin, encryption.DecryptPin(encryption.EncryptPin(langePin)));

            var daten = encryption.EncryptData("Überweisung an Müller");
            Assert.NotEqual("Überweisung an Müller", daten);
            Assert.Equal("Überweisung an Müller", encryption.DecryptData(daten));
            // Empty data gives empty output rather than a cipher text.
            Assert.Equal(string.Empty, encryption.EncryptData(string.Empty));

            // Data needs its own key; bad cipher text gives empty.
            var geheim = Encryption.EncryptByRc4("Kontonummer 1234", "Schluessel");
            Assert.Equal("Kontonummer 1234", Encryption.DecryptByRc4(geheim, "Schluessel"));
            // A wrong key yields a different text, not an exception.
            Assert.NotEqual("Kontonummer 1234", Encryption.DecryptByRc4(geheim, "Anderer"));
            Assert.Equal(string.Empty, Encryption.DecryptByRc4("kein Chiffrat", "Schluessel"));
        }

        [Fact]
        public void PanelSettingsRoundTripThroughXml()
        {
            var setting = new PanelSetting();
            setting.BerichtIntSettings.AddRange(new[] { 3, 1 });
            setting.BerichtIntSettings2.Add(7);
            // The ampersand and the umlauts must survive XML escaping.
            setting.BerichtStringSettings.Add("Größe & Währung");
            setting.BerichtDateTimeSettings.Add(new DateTime(2022, 12, 31, 8, 15, 0));

            var wieder = PanelSetting.Deserialize(setting.Serialize());

            Assert.Equal(new[] { 3, 1 }, wieder.BerichtIntSettings);
            Assert.Equal(new[] { 7 }, wieder.BerichtIntSettings2);
            Assert.Equal(new[] { "Größe & Währung" }, wieder.BerichtStringSettings);
            Assert.Equal(new[] { new DateTime(2022, 12, 31, 8, 15, 0) }, wieder.BerichtDateTimeSettings);
            // Malformed XML surfaces as InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => PanelSetting.Deserialize("<kein xml"));
        }
    }
}
