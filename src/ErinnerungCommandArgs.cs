/*
 * Records which area issued a reminder command. When a markable item is given, it copies that
 * item's marking and reminder at construction time. Afterwards, only FaelligAm can change.
 */
using System;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.PocoEntities.Interface;

namespace Rendazo.DalraNex.Services
{
    /// <summary>
    /// Enthält die Information, von der aus ein Erinnerung-Command abgesetzt wurde.
    /// </summary>
    public class ErinnerungCommandArgs
    {
        public BereichKennzeichnung Bereich { get; private set; }

        public IMarkablePoco Pocos { get; private set; }

        public Kennzeichnung Kennzeichnung { get; private set; }

        public bool SetKeine { get; private set; }

        public Erinnerung Erinnerung { get; private set; }

        public DateTime? FaelligAm { get; set; }

        public ErinnerungCommandArgs(BereichKennzeichnung bereich)
        {
            Bereich = bereich;
        }

        public ErinnerungCommandArgs(BereichKennzeichnung bereich, IMarkablePoco pocos)
            : this(bereich)
        {
            // With a null item, Pocos, Kennzeichnung and Erinnerung stay null and SetKeine stays
            // false.
            if (pocos != null)
            {
                Pocos = pocos;
                SetKennzeichnung(Pocos);
            }
        }

        private void SetKennzeichnung(IMarkablePoco poco)
        {
            // SetKeine is true exactly when the item has no marking.
            this.SetKeine = poco.Kennzeichnung == null;
            this.Kennzeichnung = poco.Kennzeichnung;
            this.Erinnerung = poco.Erinnerung;
        }
    }
}
