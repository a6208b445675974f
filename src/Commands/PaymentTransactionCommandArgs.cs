/*
 * Carries what a payment transaction command needs: a Konto, an optional Buchung, Termin or
 * Ausgangskorb, template flags and the transaction direction. Both constructors set a
 * TransactionType and a PaymentTransactionTask, and the second derives them from a text so that a
 * caller can pass a plain string.
 */
using System;
using Rendazo.DalraNex.LetsTrade.Constanten;
using Rendazo.DalraNex.Services.Base.Enums;
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.Commands
{
   public class PaymentTransactionCommandArgs
   {
      public PaymentTransactionCommandArgs()
      {
         TransactionType = TransactionType.Debet;
         Task = PaymentTransactionTask.Buchung;
      }

      public PaymentTransactionCommandArgs(string textTyp)
      {
         Task = PaymentTransactionTask.Buchung;
         // A text that is a TransactionType name, such as "Credit", keeps task Buchung.
         // Enum.TryParse is case-sensitive here and also accepts numeric text.
         if (!Enum.TryParse(textTyp, out TransactionType parsedType))
         {
            // The two German labels also map to a type but switch the task to OhneImportDateien.
            // Any other text, including null, falls back to Debet with Buchung.
            switch (textTyp)
            {
               case "Ausgabe":
                  parsedType = TransactionType.Debet;
                  Task = PaymentTransactionTask.OhneImportDateien;
                  break;

               case "Einnahme":
                  parsedType = TransactionType.Credit;
                  Task = PaymentTransactionTask.OhneImportDateien;
                  break;

               default:
                  parsedType = TransactionType.Debet;
                  Task = PaymentTransactionTask.Buchung;
                  break;
            }
         }
         TransactionType = parsedType;
      }

      /// <summary>
      /// Ein simplificierter weg der öffnung einer spezifischen aufgabe.
      /// </summary>
      public PaymentTransactionTask Task { get; set; }

      public Konto Konto { get; set; }
      public Ausgangskorb Ausgangskorb { get; set; }
      public Buchung Buchung { get; set; }
      public Termin Termin { get; set; }
      public bool VorlageBearbeiten { get; set; }
      public bool VorlageVerwenden { get; set; }
      public bool CreateNew { get; set; }
      public TransactionType TransactionType { get; set; }
      public string BillSafe { get; set; }
      public bool UseFixTransactionType { get; set; }
      public DateTime Ausfuehrung { get; set; }
   }
}
