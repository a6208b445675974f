/*
 * Converts amounts between currencies using dated rates and decimal places from an
 * IWaehrungsCache, which must be assigned to Cache before any call that takes a date or a currency
 * code. The overloads cascade from currency code to Waehrung, then to a rate and a digit count
 * from the cache, and finally to a plain arithmetic overload. That overload multiplies (Haus to
 * Fremd) or divides (Fremd to Haus) by the rate and can round half away from zero. Fremd to Fremd
 * passes unrounded through the Hauswaehrung. SubscriberProc serves the same conversions as
 * published events and writes results and the rates it used back into the args.
 */
using System;
using Rendazo.Utils.Interfaces;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.DalraNex.Services.PocoEntities.SubscriberArgs;

namespace Rendazo.DalraNex.Services.WaehrungsHelper
{
	public class WaehrungsCalculator : IWaehrungsCalculator, IWaehrungsConverter, ISubscriber
	{
		private const string ExeptionMessage = "Der Cache darf nicht null sein";

		#region Interface Member

		#region IWaehrungsCalculator

		public decimal Runden(decimal betrag, int nachkommastellen)
		{
			// Midpoints round away from zero: Runden(2.345m, 2) gives 2.35 and -2.345m gives
			// -2.35, where the default to-even rounding would give 2.34.
			return Math.Round(betrag, nachkommastellen, MidpointRounding.AwayFromZero);
		}

		#endregion

		#region IWaehrungsConverter

		public IWaehrungsCache Cache
		{
			get;
			set;
		}

		public decimal ConvertHauswaehrungToFremdwaehrung(decimal betrag, DateTime datum, Waehrung waehrung, bool runden = true)
		{
			decimal d;

			return ConvertHauswaehrungToFremdwaehrung(betrag, datum, waehrung, out d, runden);
		}

		/// <summary>
		/// Also returns the looked-up rate through kurs, and the rounding precision comes from the
		/// currency instead of the default 2.
		/// </summary>
		public decimal ConvertHauswaehrungToFremdwaehrung(decimal betrag, DateTime datum, Waehrung waehrung, out decimal kurs, bool runden = true)
		{
			if(Cache == null)
			{
				throw new ArgumentNullException(ExeptionMessage);
			}

			kurs = Cache.GetKursValueByDate(waehrung, datum);
			var decimalDigits = this.ErmittleNachkommastellen(waehrung);

			return ConvertHauswaehrungToFremdwaehrung(betrag, kurs, runden, decimalDigits);
		}

		public decimal ConvertHauswaehrungToFremdwaehrung(decimal betrag, DateTime datum, string waehrungsKuerzel, bool runden = true)
		{
			if(Cache == null)
			{
				throw new ArgumentNullException(ExeptionMessage);
			}

			var waehrung = Cache.WaehrungByKuerzel(waehrungsKuerzel);

			return ConvertHauswaehrungToFremdwaehrung(betrag, datum, waehrung, runden);
		}

		/// <summary>
		/// Example: 100 at kurs 0.85 gives 85.00; with runden false the raw product is returned.
		/// </summary>
		public decimal ConvertHauswaehrungToFremdwaehrung(decimal betrag, decimal kurs, bool runden = true, int nachkommastellen = 2)
		{
			var result = betrag * kurs;

			if(!runden)
			{
				return result;
			}

			return this.Runden(result, nachkommastellen);
		}

		public decimal ConvertFremdwaehrungToHauswaehrung(decimal betrag, DateTime datum, Waehrung waehrung, bool runden = true)
		{
			decimal d;

			return ConvertFremdwaehrungToHauswaehrung(betrag, datum, waehrung, out d, runden);
		}

		public decimal ConvertFremdwaehrungToHauswaehrung(decimal betrag, DateTime datum, Waehrung waehrung, out decimal kurs, bool runden = true)
		{
			if(Cache == null)
			{
				throw new ArgumentNullException(ExeptionMessage);
			}

			kurs = Cache.GetKursValueByDate(waehrung, datum);
			var decimalDigits = this.ErmittleNachkommastellen(waehrung);

			return ConvertFremdwaehrungToHauswaehrung(betrag, kurs, runden, decimalDigits);
		}

		public decimal ConvertFremdwaehrungToHauswaehrung(decimal betrag, DateTime datum, string waehrungsKuerzel, bool runden = true)
		{
			if(Cache == null)
			{
				throw new ArgumentNullException(ExeptionMessage);
			}

			var waehrung = Cache.WaehrungByKuerzel(waehrungsKuerzel);

			return ConvertFremdwaehrungToHauswaehrung(betrag, datum, waehrung, runden);
		}

		public decimal ConvertFremdwaehrungToHauswaehrung(decimal betrag, decimal kurs, bool runden = true, int nachkommastellen = 2)
		{
			// A zero rate returns the amount unchanged instead of dividing by zero. Example: 110
			// at kurs 1.10 gives 100.00.
			if(kurs == 0)
			{
				return betrag;
			}

			var result = betrag / kurs;

			if(!runden)
			{
				return result;
			}

			return this.Runden(result, nachkommastellen);
		}

		public decimal ConvertFremdwaehrungToFremdwaehrung(decimal betrag, DateTime datum, Waehrung von, Waehrung zu, bool runden = true)
		{
			decimal d, d2;

			return ConvertFremdwaehrungToFremdwaehrung(betrag, datum, von, zu, out d, out d2, runden);
		}

		public decimal ConvertFremdwaehrungToFremdwaehrung(decimal betrag, DateTime datum, Waehrung von, Waehrung zu, out decimal vonKurs, out decimal zuKurs,
			bool runden = true)
		{
			if(Cache == null)
			{
				throw new ArgumentNullException(ExeptionMessage);
			}

			vonKurs = Cache.GetKursValueByDate(von, datum);
			zuKurs = Cache.GetKursValueByDate(zu, datum);
			// Decimal places come from the target currency, since the result is expressed in it.
			var decimalDigits = this.ErmittleNachkommastellen(zu);

			return ConvertFremdwaehrungToFremdwaehrung(betrag, vonKurs, zuKurs, runden, decimalDigits);
		}

		public decimal ConvertFremdwaehrungToFremdwaehrung(decimal betrag, decimal vonKurs, decimal zuKurs, bool runden = true, int nachkommastellen = 2)
		{
			// Both legs stay unrounded so that the value is rounded only once at the end. Example:
			// 110 with vonKurs 1.10 and zuKurs 0.85 gives 110 / 1.10 = 100, then 100 * 0.85 =
			// 85.00.
			var result = ConvertFremdwaehrungToHauswaehrung(betrag, vonKurs, runden: false);
			result = ConvertHauswaehrungToFremdwaehrung(result, zuKurs, runden: false);

			if(!runden)
			{
				return result;
			}

			return this.Runden(result, nachkommastellen);
		}

		public decimal ConvertFremdwaehrungToFremdwaehrung(decimal betrag, DateTime datum, string vonKuerzel, string zuKuerzel, bool runden = true)
		{
			if(Cache == null)
			{
				throw new ArgumentNullException(ExeptionMessage);
			}

			var von = Cache.WaehrungByKuerzel(vonKuerzel);
			var zu = Cache.WaehrungByKuerzel(zuKuerzel);

			return ConvertFremdwaehrungToFremdwaehrung(betrag, datum, von, zu, runden);
		}

		#endregion

		#region Helper Methods

		/// <summary>
		/// Resolves both codes through the cache and always rounds, using the target currency's
		/// decimal places.
		/// </summary>
		public decimal Convert(decimal amount, string currencySymbol, string toCurrency, DateTime date)
		{
			return ConvertFremdwaehrungToFremdwaehrung(amount, date, currencySymbol, toCurrency);
		}

		#endregion

		#endregion

		#region Private Methods

		/// <summary>
		/// Falls back to 2 decimal places when no currency is given. Otherwise it reads Cache,
		/// which the public overloads have already checked for null.
		/// </summary>
		internal int ErmittleNachkommastellen(Waehrung waehrung)
		{
			var decimalDigits = 2;
			if(waehrung != null)
			{
				decimalDigits = Cache.GetDecimalDigits(waehrung.Kuerzel);
			}

			return decimalDigits;
		}

		#endregion

		#region Event Subscriber

		/// <summary>
		/// Each check returns false when args is not of its type, so only the first matching
		/// handler runs. Args of none of the three types are left unchanged.
		/// </summary>
		public void SubscriberProc(PublishArgs args)
		{
			#region Converter 

			if(this.CheckConvert(args as WaehrungsConverterPublishArgs))
			{
				return;
			}

			#endregion

			#region Calculator

			if(this.CheckCalcuator(args as WaehrungsCalculatorPublishArgs))
			{
				return;
			}

			#endregion

			#region FremdZuFremd

			this.CheckFremdZuFremd(args as FremdWaehrungToFremdWaehrungPublishArgs);

			#endregion
		}

		private bool CheckCalcuator(WaehrungsCalculatorPublishArgs args)
		{
			if(args == null)
			{
				return false;
			}

			// Any Direction other than these two cases throws, so a new enum value needs a case
			// here.
			switch(args.Direction)
			{
				case Direction.FremdZuHaus:
					this.CalculateFremdZuHaus(args);

					break;
				case Direction.HausZuFremd:
					this.CalculateHausZuFremd(args);

					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			return true;
		}

		private bool CheckFremdZuFremd(FremdWaehrungToFremdWaehrungPublishArgs args)
		{
			if(args == null)
			{
				return false;
			}

			this.CalculateFremdZuFremd(args);

			return true;
		}

		private void CalculateFremdZuFremd(FremdWaehrungToFremdWaehrungPublishArgs args)
		{
			// The supplied rates are used only when both currencies are null and both rates are
			// non-zero. In any other case, such as WaehrungVon null with KursVon 1.1 but
			// WaehrungZu set, the rates are looked up for Datum and then overwrite KursVon and
			// KursZu.
			if(args.WaehrungVon == null && args.KursVon != 0 && args.WaehrungZu == null && args.KursZu != 0)
			{
				args.Result = ConvertFremdwaehrungToFremdwaehrung(args.Betrag, args.KursVon, args.KursZu, args.Runden, args.Nachkommastellen);
			}
			else
			{
				decimal v, z;
				args.Result = ConvertFremdwaehrungToFremdwaehrung(args.Betrag, args.Datum, args.WaehrungVon, args.WaehrungZu, out v, out z, args.Runden);
				args.KursVon = v;
				args.KursZu = z;
			}
		}

		private void CalculateHausZuFremd(WaehrungsCalculatorPublishArgs args)
		{
			// With a null Waehrung and a non-zero Kurs, the supplied rate and Nachkommastellen are
			// used. Otherwise the rate is looked up for Datum, the currency's digits apply, and
			// Kurs is overwritten with the rate that was used.
			if(args.Waehrung == null && args.Kurs != 0)
			{
				args.Result = ConvertHauswaehrungToFremdwaehrung(args.Betrag, args.Kurs, args.Runden, args.Nachkommastellen);
			}
			else
			{
				decimal k;
				args.Result = ConvertHauswaehrungToFremdwaehrung(args.Betrag, args.Datum, args.Waehrung, out k, args.Runden);
				args.Kurs = k;
			}
		}

		private void CalculateFremdZuHaus(WaehrungsCalculatorPublishArgs args)
		{
			// Mirrors the Haus-zu-Fremd case but divides instead of multiplying, so a rate of 0
			// returns Betrag unchanged.
			if(args.Waehrung == null && args.Kurs != 0)
			{
				args.Result = ConvertFremdwaehrungToHauswaehrung(args.Betrag, args.Kurs, args.Runden, args.Nachkommastellen);
			}
			else
			{
				decimal k;
				args.Result = ConvertFremdwaehrungToHauswaehrung(args.Betrag, args.Datum, args.Waehrung, out k, args.Runden);
				args.Kurs = k;
			}
		}

		private bool CheckConvert(WaehrungsConverterPublishArgs args)
		{
			if(args == null)
			{
				return false;
			}

			// The result goes back into the args object, which is how the publisher receives the
			// converted amount.
			args.Result = Convert(args.Amount, args.CurrencySymbol, args.ToCurrency, args.Date);

			return true;
		}

		#endregion
	}
}
