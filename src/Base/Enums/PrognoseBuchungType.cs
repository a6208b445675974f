using System;

namespace Rendazo.DalraNex.Services.Base.Enums
{
    /// <summary>
    /// The kinds of forecast rows, one bit each. The forecast runs the workers in the order of the bits, so a
    /// worker sees the rows of the lower bits (the budget forecast comes last).
    /// </summary>
    [Flags]
    public enum PrognoseBuchungType
    {
        Undefined = 0,
        None = 0,
        KontostandVergangenheit = 1,
        TagessaldoZentralkonto = 1 << 1,
        Umbuchung = 1 << 2,
        UmbuchungPush = 1 << 3,
        Erwartet = 1 << 4,
        ÜberfälligErwartet = 1 << 5,
        FälligeErwarteteBuchungen = 1 << 6,
        ZurueckgestellteErwarteteBuchungenUndEinträgeDieBeobachtetWerdenSollen = 1 << 7,
        Vorgemerkt = 1 << 8,
        VorgemerktZukünftig = 1 << 9,
        AnstehendeBuchungen = 1 << 10,
        ZukuenftigeBuchungen = 1 << 11,
        Dauerauftraege = 1 << 12,
        TerminDauerauftrag = 1 << 13,
        StatischePrognose = 1 << 14,
        Steuervorschau = 1 << 15,
        BudgetPrognose = 1 << 16,
        All = (1 << 17) - 1
    }
}
