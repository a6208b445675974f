/*
 * Restores a fixed set of document types, keywords and type-keyword links by system ID, then files
 * every document that has no folder link into a catch-all folder. Execute loads the type, keyword
 * and link lists once in Prepare. The check methods both search and extend those cached lists, so
 * a record created by one check is found by a later one. Keywords are linked to types only after
 * both have been checked. Each check returns how many records it added, the sum is logged once,
 * and Cleanup then nulls the repositories and empties the lists.
 */
namespace Rendazo.DalraNex.Services.Datenbankpflege
{
    using Rendazo.DalraNex.Services.PocoEntities;
    using System.Linq;
    using System.Collections.Generic;
    using Rendazo.DalraNex.DatabaseAccess.RepositoryInterfaces;
    using Rendazo.DalraNex.LetsTrade.Constanten;
    

    public class DbPflegeDokumente : DbPflegeItem
    {
        private IEntityRepository<DokumentArt> _repArt;
        /// <summary>
        /// Loaded once in Prepare and appended to whenever a check creates a record, so later
        /// lookups see new records without querying the repository again.
        /// </summary>
        private List<DokumentArt> _arten;

        private IEntityRepository<Keyword> _repKeyword;
        private List<Keyword> _keywords;

        private IEntityRepository<KeywordDokumentArt> _repKeywordArt;
        private List<KeywordDokumentArt> _keywordArten;

        private IEntityRepository<Dokument> _repDokumente;
        private IEntityRepository<DokumentInOrdner> _repDokumentInOrdner;
        private IEntityRepository<DokumentOrdner> _repDokumentOrdner;

        public DbPflegeDokumente(DbPflegeArgs args) : base(args)
        {
        }

        public override string Name
        {
            get { return "Dokumentprüfung"; }
        }

        public override int Steps
        {
            get
            {
                // Five progress steps: one after Prepare and one after each of the four checks,
                // matching the StepProgress calls in Execute.
                return 5;
            }
        }

        public override bool Execute()
        {
            // Must run first, since every check reads the cached lists or the repositories set
            // here.
            this.Prepare();
            this.Args.Utils.StepProgress();

            int count = 0;

            count += this.PruefeDokumentArt();
            this.Args.Utils.StepProgress();

            count += this.PruefeKeywords();
            this.Args.Utils.StepProgress();

            // Must follow the type and keyword checks, because it looks up both in the cached
            // lists and returns 0 for a pair whose type or keyword is still missing.
            count += this.PruefeKeywordArtZuordnung();
            this.Args.Utils.StepProgress();

            count += this.PruefeDokumentInOrdner();
            this.Args.Utils.StepProgress();

            if(count > 0)
            {
                this.Args.Utils.DoLog("{0} Dokumentprüfung", count);
            }

            // Nulls the repositories the checks use, so it has to come after all of them; a later
            // Execute calls Prepare again before any check.
            this.Cleanup();

            return true;
        }

        private void Prepare()
        {
            this._repArt = this.Args.Data.GetRepository<DokumentArt>();
            this._arten = this._repArt.GetAll().ToList();

            this._repKeyword = this.Args.Data.GetRepository<Keyword>();
            this._keywords = this._repKeyword.GetAll().ToList();

            this._repKeywordArt = this.Args.Data.GetRepository<KeywordDokumentArt>();
            this._keywordArten = this._repKeywordArt.GetAll().ToList();

            this._repDokumente = this.Args.Data.GetRepository<Dokument>();
            this._repDokumentInOrdner = this.Args.Data.GetRepository<DokumentInOrdner>();
            this._repDokumentOrdner = this.Args.Data.GetRepository<DokumentOrdner>();
        }

        private void Cleanup()
        {
            this._repArt = null;
            this._arten.Clear();

            this._repKeyword = null;
            this._keywords.Clear();

            this._repKeywordArt = null;
            this._keywordArten.Clear();

            this._repDokumente = null;
            this._repDokumentInOrdner = null;
            this._repDokumentOrdner = null;
        }

        private int PruefeDokumentArt()
        {
            int count = 0;

            // The third argument is stored as SysFlags and is the same number passed to
            // CheckKeyword for that type's keywords and copied onto their links.
            count += this.CheckDokumentArt(1, "Kontoauszug", 11);
            count += this.CheckDokumentArt(2, "SEPA-Mandat", 19);

            return count;
        }

        private int CheckDokumentArt(int sysId, string name, int sysFlags, string beschreibung = null)
        {
            // Matching is by SysID only, so an existing type with a different name or flags is
            // left as it is and counts 0.
            DokumentArt art = this._arten.FirstOrDefault(da => da.SysID == sysId);
            if(art != null)
            {
                return 0;
            }

            // The new object is registered in the repository and the cached list before its fields
            // are filled; the cache holds the same instance, so later SysID lookups find it with
            // the values set below.
            art = this._repArt.CreateObject();
            this._repArt.Add(art);
            this._arten.Add(art);

            art.Name = name;
            // Without a description the name is reused; the call with sysId 1 stores "Kontoauszug"
            // as both name and description.
            art.Beschreibung = beschreibung ?? name;
            art.SysFlags = sysFlags;
            art.SysID = sysId;

            this.Args.Utils.LogDb(art.DokumentArtID, $"Dokumentart \"{name}\" wiederhergestellt", LogDBPflegeTyp.DokumentArtErstellt);

            return 1;
        }

        private int PruefeKeywords()
        {
            int count = 0;

            // Keywords 1 and 2 carry the flags of type 1, and keywords 3 and 4 those of type 2;
            // the last argument is stored as Datentyp.
            count += this.CheckKeyword(1, "Auszug Nr.", 11, 1);
            count += this.CheckKeyword(2, "Auszug vom", 11, 2);

            count += this.CheckKeyword(3, "Mandatsreferenz", 19, 1);
            count += this.CheckKeyword(4, "Ausgestellt am", 19, 2);

            return count;
        }

        private int CheckKeyword(int sysId, string name, int sysFlags, int datenTyp)
        {
            // As with types, an existing keyword with this SysID counts as present whatever its
            // name or data type.
            Keyword keyword = this._keywords.FirstOrDefault(da => da.SysID == sysId);
            if(keyword != null)
            {
                return 0;
            }

            keyword = this._repKeyword.CreateObject();
            this._repKeyword.Add(keyword);
            this._keywords.Add(keyword);

            keyword.Name = name;
            keyword.Datentyp = datenTyp;
            keyword.SysFlags = sysFlags;
            keyword.SysID = sysId;

            this.Args.Utils.LogDb(keyword.KeywordID, $"Keyword \"{name}\" wiederhergestellt",
                LogDBPflegeTyp.DokumentKeywordErstellt);

            return 1;
        }

        private int PruefeKeywordArtZuordnung()
        {
            int count = 0;

            // Pairs are (type SysID, keyword SysID); for example, (2, 4) links "SEPA-Mandat" to
            // "Ausgestellt am".
            count += this.CheckKeywordArtZuordnung(1, 1);
            count += this.CheckKeywordArtZuordnung(1, 2);
            count += this.CheckKeywordArtZuordnung(2, 3);
            count += this.CheckKeywordArtZuordnung(2, 4);

            return count;
        }

        private int CheckKeywordArtZuordnung(int sysIdArt, int sysIdKeyword)
        {
            DokumentArt art = this._arten.FirstOrDefault(a => a.SysID == sysIdArt);
            Keyword keyword = this._keywords.FirstOrDefault(k => k.SysID == sysIdKeyword);
            if(art == null || keyword == null)
            {
                // Dokumentart/Keyword wurde nicht mehr wiederhergestellt - so weiter machen bringt nichts
                return 0;
            }

            // The link is matched on database IDs, because KeywordDokumentArt holds only KeywordID
            // and DokumentArtID, not system IDs.
            KeywordDokumentArt kwArt = this._keywordArten.FirstOrDefault(ka => ka.KeywordID == keyword.KeywordID &&
                ka.DokumentArtID == art.DokumentArtID);
            if(kwArt != null)
            {
                return 0;
            }

            kwArt = this._repKeywordArt.CreateObject();
            this._repKeywordArt.Add(kwArt);
            this._keywordArten.Add(kwArt);

            kwArt.KeywordID = keyword.KeywordID;
            kwArt.DokumentArtID = art.DokumentArtID;
            // The link takes the type's SysFlags, for example 19 for both pairs under type 2.
            kwArt.SysFlags = art.SysFlags;

            this.Args.Utils.LogDb(kwArt.KeywordDokumentArtID, $"Zuordnung Dokumentart->Keyword (\"{art.Name}\"->\"{keyword.Name}\") wiederhergestellt",
                LogDBPflegeTyp.DokumentKeywordZuordnungErstellt);

            return 1;
        }

        /// <summary>
        /// Unlike the other checks, this reads documents and folders straight from the
        /// repositories; it returns the number of documents filed, and a newly created folder is
        /// not counted.
        /// </summary>
        private int PruefeDokumentInOrdner()
        {
            List<Dokument> alleDokumente = this._repDokumente.GetAll().ToList();
            if(!alleDokumente.Any())
            {
                return 0;
            }

            List<Dokument> ohneOrdner = alleDokumente.Where(d => d.DokumentInOrdners.Count == 0).ToList();
            if(ohneOrdner.Count == 0)
            {
                return 0;
            }

            List<DokumentOrdner> alleOrdner = this._repDokumentOrdner.GetAll().ToList();

            // Prüfe, ob ein Ordner "Dokumente ohne Zuordnung" vorhanden ist und erstelle diesen falls nötig
            DokumentOrdner defOrdner = alleOrdner.FirstOrDefault(o => o.Name == "Dokumente ohne Zuordnung");
            if(defOrdner == null)
            {
                defOrdner = this._repDokumentOrdner.CreateObject();
                defOrdner.Name = "Dokumente ohne Zuordnung";

                // Fallback order for the parent: a folder named "Dokumente", then a folder that is
                // its own parent, then the first folder of any kind.
                DokumentOrdner parentFolder = alleOrdner.FirstOrDefault(o => o.Name == "Dokumente") ??
                                              alleOrdner.FirstOrDefault(o => o.DokumentOrdnerID == o.ParentFolder) ??
                                              alleOrdner.FirstOrDefault();
                if(parentFolder == null)
                {
                    // With no folders at all, ParentFolder is set from the new folder's own
                    // GetId(), and LeftID and RightID keep their initial values.
                    defOrdner.ParentFolder = defOrdner.GetId();
                }
                else
                {
                    defOrdner.ParentFolder = parentFolder.DokumentOrdnerID;
                    // Nested-set numbering: the new folder takes the parent's right bound and the
                    // one after it, and every other bound from the parent's right bound on moves up
                    // by two. For example, if the parent's RightID is 10, the new folder gets 10/11
                    // and the parent's RightID becomes 12; ancestors and later folders shift too.
                    defOrdner.LeftID = parentFolder.RightID;
                    defOrdner.RightID = defOrdner.LeftID + 1;

                    // The new folder is not in alleOrdner, so its own bounds are not shifted; the
                    // parent is left out here and gets its RightID after the loop.
                    foreach(DokumentOrdner ordner in alleOrdner.Where(o => o != parentFolder))
                    {
                        if(ordner.LeftID >= defOrdner.LeftID)
                        {
                            ordner.LeftID += 2;
                        }
                        if(ordner.RightID >= defOrdner.LeftID)
                        {
                            ordner.RightID += 2;
                        }
                    }

                    parentFolder.RightID = defOrdner.RightID + 1;
                }

                this._repDokumentOrdner.Add(defOrdner);
            }

            int count = 0;
            // Each document without a folder gets exactly one link to the catch-all folder,
            // whether that folder was found or just created.
            foreach(Dokument dokument in ohneOrdner)
            {
                count++;

                DokumentInOrdner doOrdner = this._repDokumentInOrdner.CreateObject();
                doOrdner.Dokument = dokument;
                doOrdner.DokumentOrdner = defOrdner;
                this._repDokumentInOrdner.Add(doOrdner);
            }

            return count;
        }
    }
}
