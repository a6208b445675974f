using System.Collections.Generic;
using System.Linq;

namespace Rendazo.DalraNex.Services.PocoEntities
{
    /// <summary>Nested-set codes along the category trees.</summary>
    public static class TrieCode
    {
        /// <summary>
        /// Numbers the categories depth first from 1 on: each category gets a left code before and a right code
        /// after those of its subcategories, so a category's range holds exactly the ranges of its descendants.
        /// </summary>
        public static void UpdateTrieCode(List<Kategorie> kategorien)
        {
            var kinder = kategorien.ToLookup(k => kategorien.Contains(k.ParentKategorie) ? k.ParentKategorie : null);
            var code = 0;
            foreach (var wurzel in kinder[null].OrderBy(k => k.KategorieID))
            {
                Nummeriere(wurzel, kinder, ref code);
            }
        }

        private static void Nummeriere(Kategorie kategorie, ILookup<Kategorie, Kategorie> kinder, ref int code)
        {
            kategorie.TrieCodeLeftID = ++code;
            foreach (var kind in kinder[kategorie].OrderBy(k => k.KategorieID))
            {
                Nummeriere(kind, kinder, ref code);
            }
            kategorie.TrieCodeRightID = ++code;
        }
    }
}
