/*
 * Checks customizable menu items. Toolbar entries keep their visibility as Database-scope settings
 * and decide whether their parent is shown, popup sizes persist per name, and program-area items
 * control which sections open on start and report expansion. Each test that writes settings
 * removes them again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.BaseClasses;
using Rendazo.DalraNex.Services.Configurations;
using Xunit;

namespace Rendazo.DalraNex.Services.Tests
{
    [Collection("Start")]
    public class CustomizableItemTests
    {
        [Fact]
        public void ToolbarVisibilityIsKeptInTheSettingsAndDecidesTheParent()
        {
            using (new TestData())
            {
                const string modul = "ToolbarTest";
                var leiste = new ToolbarItem(modul, true, "Ansicht", null);
                var drucken = new ToolbarItem(modul, true, "Drucken", leiste);
                var export = new ToolbarItem(modul, false, "Export", leiste);
                var trenner = new ToolbarItem(modul, true, "---Trennlinie---", leiste);
                // The extra false argument makes this entry hidden although its default is
                // visible.
                var gesperrt = new ToolbarItem(modul, true, "Online", leiste, false);
                leiste.Children = new List<CustomizableBaseItem> { drucken, export, trenner, gesperrt };
                try
                {
                    // The values follow the order of Children: Drucken, Export, the separator,
                    // Online.
                    Assert.Equal(new[] { true, false, true, false }, leiste.Children.Select(c => c.IsVisible));

                    // Hiding Drucken leaves only the separator visible, and a separator alone does
                    // not keep the toolbar shown. Ansicht is therefore hidden, and both states are
                    // stored.
                    drucken.IsVisible = false;
                    Assert.False(Config.GetBoolProperty(modul, "DruckenIsVisibleInToolbar", true));
                    Assert.False(leiste.IsVisible);
                    Assert.False(Config.GetBoolProperty(modul, "AnsichtIsVisibleInToolbar", true));

                    export.IsVisible = true;
                    Assert.True(leiste.IsVisible);
                    // A new item with the same module and header reads the stored true instead of
                    // its default false.
                    Assert.True(new ToolbarItem(modul, false, "Export", null).IsVisible);

                    // Hidden entries are listed for the editor; a cancel restores the state.
                    leiste.SetTempValues();
                    export.IsVisible = false;
                    Assert.Equal(new[] { drucken, export, gesperrt }, leiste.NotVisibleChildren);
                    leiste.ResetTempValues();
                    Assert.True(export.IsVisible && leiste.IsVisible);
                    // Drucken stays hidden because it was already hidden when SetTempValues ran.
                    Assert.Equal(new[] { export, trenner }, leiste.VisibleChildren);
                }
                finally
                {
                    // The settings outlive the test, so every key written under the module is
                    // removed, even when an assert fails.
                    foreach (var header in new[] { "Ansicht", "Drucken", "Export", "---Trennlinie---", "Online" })
                    {
                        Config.RemoveProperty(Config.Scope.Database, modul, header + "IsVisibleInToolbar");
                    }
                }
            }
        }

        [Fact]
        public void PopupSizeIsKeptInTheSettingsWithTheDefaultsAsFallback()
        {
            using (new TestData())
            {
                var manager = new PopupSizeManager("TestPopup", 300, 200);
                Assert.Equal(new Size(300, 200), manager.GetWindowSize());
                manager.SetWindowSize(new Size(640, 480));
                // A fresh manager with the same name reads the stored size rather than its
                // defaults.
                Assert.Equal(new Size(640, 480), new PopupSizeManager("TestPopup", 300, 200).GetWindowSize());
                Config.RemoveProperty(Config.Scope.Database, "PopupSizeManager", "TestPopup.Width");
                Config.RemoveProperty(Config.Scope.Database, "PopupSizeManager", "TestPopup.Height");
            }
        }

        [Fact]
        public void OpenOnStartSwitchesOnTheParentAndOffTheOtherSectionsAndExpandingIsReported()
        {
            var gruppe = new ProgrammBereichItem(ProgrammBereiche.Konten);
            var buchungen = new ProgrammBereichItem(ProgrammBereiche.Buchungen) { VisibleItemsParentItem = gruppe };
            var depot = new ProgrammBereichItem(ProgrammBereiche.Wertpapierdepot) { VisibleItemsParentItem = gruppe };
            var funktion = new ProgrammBereichItem(ProgrammGlobaleFunktionen.NeuesKonto) { VisibleItemsParentItem = gruppe };
            gruppe.Children = new List<CustomizableBaseItem> { buchungen, depot, funktion };

            // Setting a function item switches on its parent group. Sections exclude each other,
            // so switching on Wertpapierdepot turns Buchungen off while the function item stays
            // on.
            funktion.OpenOnStart = true;
            buchungen.OpenOnStart = true;
            depot.OpenOnStart = true;
            Assert.Equal(new[] { true, false, true, true }, new[] { gruppe, buchungen, depot, funktion }.Select(i => i.OpenOnStart));

            var erweitert = new List<ProgrammBereichItem>();
            ItemExpandedChanged handler = erweitert.Add;
            gruppe.OnItemExpandedChanged += handler;
            // Setting IsExpanded to the value it already has raises no second event.
            gruppe.IsExpanded = true;
            gruppe.IsExpanded = true;
            Assert.Equal(new[] { gruppe }, erweitert);
        }
    }
}
