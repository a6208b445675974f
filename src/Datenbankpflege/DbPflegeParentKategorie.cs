/*
 * Repairs the category hierarchy. Prepare loads all categories, sorted by SortierID and then
 * KategorieID, into _kategorien, and Execute runs the checks in a fixed order. The reserved ID 0
 * category "Keine" is created or renamed first, and categories with tree 0 are deleted. Remaining
 * tree-less categories then get a tree from an ancestor, parents in another tree are detached,
 * parent cycles are cut, and TrieCode.UpdateTrieCode is run on the repaired list. The six
 * StepProgress calls match Steps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
using Rendazo.DalraNex.DatabaseAccess.UnitOfWorkInterfaces;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.Utils.Classes;

namespace Rendazo.DalraNex.Services.Datenbankpflege
{
    public class DbPflegeParentKategorie : DbPflegeItem
    {
        private List<Kategorie> _kategorien;

        public override string Name
        {
            get { return "Überkategorieprüfung"; }
        }

        public DbPflegeParentKategorie(DbPflegeArgs args) : base(args)
        {
        }

        public override bool Execute()
        {
            Prepare();
            Args.Utils.StepProgress();

            var count = 0;

            count += CheckKategorieKeine();
            Args.Utils.StepProgress();
            count += CheckKategorienOhneBaum();
            Args.Utils.StepProgress();
            count += CheckParentsInAnderemBaum();
            Args.Utils.StepProgress();
            count += CheckRekursiveParents();
            Args.Utils.StepProgress();
            UpdateTreeCode();
            Args.Utils.StepProgress();

            // Sums the fixes from the four checks; the trie code update is not counted, and the
            // line is logged even when zero.
            Args.Utils.DoLog("{0} Überkategoriezuordnungen", count);

            Cleanup();
            return true;
        }

        public override int Steps
        {
            get { return 6; }
        }

        private void Prepare()
        {
            _kategorien = Args.Data.GetData<Kategorie>().OrderBy(k => k.SortierID).ThenBy(k => k.KategorieID).ToList();
            Args.Data.CheckPreload<Kategorie>(Kategorie.PreloadDataAndAllNavigationSets);
        }

        private void Cleanup()
        {
            _kategorien.Clear();
        }

        private int CheckKategorieKeine()
        {
            var count = 0;
            // The category with ID 0 is the replacement target for the categories deleted below.
            var keine = _kategorien.FirstOrDefault(k => k.KategorieID == 0);

            // Kategorie keine fehlt
            if (keine == null)
            {
                var rep = Args.Data.GetRepository<Kategorie>();
                keine = rep.CreateObject();
                keine.AllowIdZero = true;

                keine.BaumID = 0;
                keine.KategorieID = 0;
                keine.Kategoriename = "Keine";
                rep.Add(keine);
                count++;
            }
            // Kategorie keine wurde unzulässig umbenannt
            else if (keine.Kategoriename != "Keine")
            {
                keine.Kategoriename = "Keine";
                count++;
            }

            // Kategorie Einträge ohne Baum löschen
            var keineBaume = _kategorien.Where(k => k.BaumID == 0 && (k.KategorieID > 0)).ToList();
            if (keineBaume.Any())
            {
                var rep = Args.Data.GetRepository<Kategorie>();
                foreach (var k in keineBaume)
                {
                    // Each deleted category is given "Keine" as its replacement through
                    // ReplaceKategorieOnDelete.
                    k.ReplaceKategorieOnDelete = keine;
                    rep.Delete(k);
                    count++;
                }
            }

            // kategorien neu einlesen wenn was gemacht wurde
            if (count > 0)
                Prepare();
            
            return count;
        }

        private int CheckKategorienOhneBaum()
        {
            // Uses the same filter as the deletion step, so it acts only on categories that still
            // match after the reload.
            var ohneBaum = _kategorien.Where(k => k.BaumID == 0 && (k.KategorieID > 0)).ToList();
            foreach (var k in ohneBaum)
            {
                var parentKat = k.ParentKategorie;
                // Example: k's parent P has tree 0 and P's parent G has tree 3, so k gets tree 3;
                // if no ancestor has a tree above 0, k falls back to tree 1.
                int newBaum = 1;
                while (parentKat != null)
                {
                    if (parentKat.BaumID != null && parentKat.BaumID > 0)
                    {
                        newBaum = (int)parentKat.BaumID;
                        break;
                    }

                    parentKat = parentKat.ParentKategorie;
                }

                k.BaumID = newBaum;
                Args.Utils.LogDb(k.KategorieID,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Kategorie \"{0}\" mit ID {1} war Baum 0 zugeordnet; neuer Baum {2}",
                        k.Kategoriename, k.KategorieID, newBaum),
                    LogDBPflegeTyp.GTLogDBDatabaseMaintenanceTypeCategoryDeleted);
            }

            return ohneBaum.Count;
        }

        private int CheckParentsInAnderemBaum()
        {
            var count = 0;
            // A child whose parent sits in a different Tree loses its parent link.
            var wrong = _kategorien.Where(k => k.ParentKategorie != null && (k.ParentKategorie.Tree != k.Tree)).ToList();
            foreach (var k in wrong)
            {
                count++;
                k.ParentKategorie = null;
                Args.Utils.LogDb(k.KategorieID,
                    "Überkategoriezuordnung zurückgesetzt, da falsche Baumzuordnung",
                    LogDBPflegeTyp.GTLogDBDatabaseMaintenanceTypeCategoryDeleted);
            }

            return count;
        }
        
        private int CheckRekursiveParents()
        {
            var count = 0;
            foreach (var k in _kategorien)
            {
                // The walk starts at k and remembers each visited category, and a repeat cuts k's
                // parent link. Example: A's parent is B and B's parent is A. For A the walk visits
                // A, B and then A again, so A loses its parent. B's walk then ends at A with no
                // repeat, so only one link is cut.
                var parent = k;
                var found = new List<Kategorie>();
                while (parent != null)
                {
                    if (found.Contains(parent))
                    {
                        count++;
                        k.ParentKategorie = null;
                        Args.Utils.LogDb(k.KategorieID,
                            "Überkategoriezuordnung zurückgesetzt, da rekursive Beziehung",
                            LogDBPflegeTyp.GTLogDBDatabaseMaintenanceTypeCategoryDeleted);
                        break;
                    }

                    found.Add(parent);
                    parent = parent.ParentKategorie;
                }
            }

            return count;
        }

        private void UpdateTreeCode()
        {
            // Runs last, after parent links and trees are repaired.
            TrieCode.UpdateTrieCode(_kategorien);
        }
    }
}
