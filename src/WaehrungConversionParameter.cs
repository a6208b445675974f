/*
 * Currency formatting options on top of the numeric conversion parameters. The symbol is shown,
 * and the default number of decimal digits applies until NrDigits is set explicitly.
 */
namespace Rendazo.DalraNex.Services
{
	using System;

	using Rendazo.Utils.Classes.DataConversions;

	public class WaehrungConversionParameter : NumericConversionParameter
	{
		public WaehrungConversionParameter()
		{
			this.UseSymbol = true;
			this.DefaultNrDecimalDigits = true;
		}

		public WaehrungConversionParameter(bool useSymbol, string numberFormat, IFormatProvider formatProvider)
			: this()
		{
			this.UseSymbol = useSymbol;
			this.FormatString = numberFormat;
			this.FormatProvider = formatProvider;
		}

		public bool UseSymbol { get; set; }

		public bool DefaultNrDecimalDigits { get; set; }

		/// <summary>
		/// Methode um die Anzahl der Nachkommastellen anzugeben
		/// </summary>
		public override byte NrDigits
		{
			get
			{
				return base.NrDigits;
			}
			set
			{
				// Any assignment, even of the current value, turns off the default-digits flag.
				this.DefaultNrDecimalDigits = false;
				base.NrDigits = value;
			}
		}
	}
}
