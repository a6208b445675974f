using System.Collections.Generic;
using System.Linq;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>The nested-set codes of the category trees.</summary>
    public static class TrieCode
    {
        /// <summary>
        /// Numbers the categories along their parents, from 1 on, so that the range TrieCodeLeftID..TrieCodeRightID of
        /// a category holds the ranges of all its subcategories and of nothing else. The list must be free of cycles.
        /// </summary>
        public static void UpdateTrieCode(List<Kategorie> kategorien)
        {
            var kinder = kategorien.Where(k => k.ParentKategorie != null && kategorien.Contains(k.ParentKategorie))
                .ToLookup(k => k.ParentKategorie);
            var code = 0;
            foreach (var wurzel in kategorien.Where(k => k.ParentKategorie == null || !kategorien.Contains(k.ParentKategorie)))
            {
                Nummeriere(wurzel, kinder, ref code);
            }
        }

        private static void Nummeriere(Kategorie kategorie, ILookup<Kategorie, Kategorie> kinder, ref int code)
        {
            kategorie.TrieCodeLeftID = ++code;
            foreach (var kind in kinder[kategorie])
            {
                Nummeriere(kind, kinder, ref code);
            }
            kategorie.TrieCodeRightID = ++code;
        }
    }
}
