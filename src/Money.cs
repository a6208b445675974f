/*
 * Represents an amount of money tagged with a currency code, with parsing, arithmetic, rounding,
 * conversion and formatting. Two static hooks shared by every instance supply the rest:
 * WaehrungsInfo gives currency metadata and WaehrungsConverter gives exchange rates. WaehrungsInfo
 * must be set before parsing a symbol, calling GetWaehrung or calling Format; rounding and
 * defaulting fall back to constants when it is null. Add and Subtract reject mismatched
 * currencies, and every operation returns a new value.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Rendazo.DalraNex.Services.Interfaces;
using Rendazo.DalraNex.Services.PocoEntities;
using Rendazo.Utils.Classes.DataConversions;

namespace Rendazo.DalraNex.Services
{
  [System.Diagnostics.DebuggerDisplay("{" + nameof(Amount) + "} {" + nameof(IsoCurrencySymbol) + "}")]
  public struct Money
  {
    private const int DefaultNachkommaStellen = 2;
    private const MidpointRounding RoundingMode = MidpointRounding.AwayFromZero;
    private const string CurrencyNotDefinedMessage = "Währungs-Converter nicht definiert.";

    /// <summary>
    /// Holds one splitter per managed thread id; GetRegEx fills it lazily so each thread reuses its
    /// own Regex instance.
    /// </summary>
    private static readonly ConcurrentDictionary<int, Regex> RegExCache = new ConcurrentDictionary<int, Regex>();

    public Money(decimal amount)
      : this(amount, "")
    {
    }

    /// <summary>
    /// An empty or null symbol is replaced by the default code (see
    /// SetIsoCurrencySymbolWithDefault); a non-empty one is stored as given, unvalidated.
    /// </summary>
    public Money(decimal amount, string currencySymbol)
      : this()
    {
      this.Amount = amount;
      this.SetIsoCurrencySymbolWithDefault(currencySymbol);
    }

    public Money(Money toClone) 
      : this(toClone.Amount, toClone.IsoCurrencySymbol)
    {}

    public Money(string s)
      : this(s, null, null)
    {
    }

    public Money(string s, Money? defaultValue)
      : this(s, null, defaultValue)
    {
    }

    public Money(string s, StringToNumberConversionParameter conversionParameter)
      : this(s, conversionParameter, null)
    {
    }

    /// <summary>
    /// Parses text such as "EUR 12,50" or "12,50 €". On failure the value becomes defaultValue, or
    /// zero in the default currency. The error is then thrown or left in
    /// conversionParameter.Exception, depending on ThrowExceptionOnFail.
    /// </summary>
    public Money(string s, StringToNumberConversionParameter conversionParameter, Money? defaultValue)
      : this()
    {
      if (defaultValue.HasValue)
      {
        this.Amount = defaultValue.Value.Amount;
        this.IsoCurrencySymbol = defaultValue.Value.IsoCurrencySymbol;
      }

      if (conversionParameter == null)
      {
        var sc = new StringConversions();
        conversionParameter = sc.DefaultStringToNumberConversionParameter;
      }

      // Clears any error left by an earlier call, since the check after StringToDecimal treats a
      // non-null Exception as failure of this conversion.
      conversionParameter.Exception = null;

      // Split keeps the captured number, so valid input yields exactly prefix, number, suffix.
      // Example: "EUR 12,50" gives "EUR ", "12,50", ""; "1 2" gives five parts and "abc" one, both
      // rejected.
      string[] splittedString = GetRegEx().Split(s);

      // If expected values from the String cannot be Converted to Currency, then use the default value
      if (splittedString.Length != 3)
      {
        this.SetDefaultValue(defaultValue);

        conversionParameter.Exception = new ArgumentException("String kann nicht konvertiert werden.");
        if (conversionParameter.ThrowExceptionOnFail)
        {
          throw conversionParameter.Exception;
        }

        return;
      }

      // Trim entries
      for (int i = 0; i < splittedString.Count(); i++)
      {
        splittedString[i] = splittedString[i].Trim();
      }

      // Der von RegEx gefundene String wird an den Decimal-Converter übergeben
      // Falls die Konvertierung fehlschlägt, wird der Default-Wert gesetzt
      decimal amountNet;
      try
      {
        StringConversions sc = new StringConversions();
        
        // Failure is seen through conversionParameter.Exception; an exception thrown here is
        // rethrown after the fallback is applied.
        amountNet = sc.StringToDecimal(splittedString[1], conversionParameter);
        if (conversionParameter.Exception != null)
        {
          this.SetDefaultValue(defaultValue);
          return;
        }
      }
      catch (Exception)
      {
        this.SetDefaultValue(defaultValue);
        throw;
      }
      
      // Currency Symbols before and after the Decimal
      // Regex Found: "Currency Symbol", "Decimal Value", "Currency Symbol"
      if (!string.IsNullOrEmpty(splittedString[0]) && !string.IsNullOrEmpty(splittedString[2]))
      {
        // A symbol on both sides, such as "EUR 5 €", is ambiguous; this check runs only after the
        // number converted.
        this.SetDefaultValue(defaultValue);

        conversionParameter.Exception = new ArgumentException("String kann nicht konvertiert werden. Währungssymbol nicht eindeutig.");
        if (conversionParameter.ThrowExceptionOnFail)
        {
          throw conversionParameter.Exception;
        }
        return;
      }

      string currencySymbol = !string.IsNullOrEmpty(splittedString[0]) ? splittedString[0] : splittedString[2];
      // The text is looked up as a display symbol; if no entry matches, the raw text, empty when
      // no symbol was given, becomes IsoCurrencySymbol.
      var waehrung = WaehrungsInfo.WaehrungPlainBySymbol(currencySymbol);
      var kuerzel = waehrung != null ? waehrung.Kuerzel : currencySymbol;

      this.Amount = amountNet;
      this.IsoCurrencySymbol = kuerzel;
    }

    private static Regex GetRegEx()
    {
      // Keyed by the calling thread's id, so each thread builds its Regex once and then reuses it.
      int threadId = Thread.CurrentThread.ManagedThreadId;
      Regex splitterCached;
      if (RegExCache.TryGetValue(threadId, out splitterCached))
      {
        return splitterCached;
      }

      splitterCached = new Regex(@"([-|+0-9.,]+)");
      RegExCache.TryAdd(threadId, splitterCached);

      return splitterCached;
    }

    /// <summary>
    /// Ermittelt den Betrag.
    /// </summary>
    public decimal Amount { get; private set; }

    /// <summary>
    /// Ermittelt die Währungskennung im ISO-Format.
    /// </summary>
    public string IsoCurrencySymbol { get; private set; }

    /// <summary>
    /// Pointer bzw. Referenz der Währungsumrechnungsklasse.
    /// </summary>
    public static IWaehrungsConverter WaehrungsConverter { get; set; }

    public static IWaehrungsInfo WaehrungsInfo { get; set; }

    /// <summary>
    /// Non-empty input is kept; otherwise the code comes from the WaehrungsInfo entry looked up
    /// with an empty key, falling back to DalraNexKonstanten.HAUSWAEHRUNG_DEFAULT.
    /// </summary>
    private void SetIsoCurrencySymbolWithDefault(string currencySymbol)
    {
      if (!string.IsNullOrEmpty(currencySymbol))
      {
        this.IsoCurrencySymbol = currencySymbol;
      }
      else
      {
        IWaehrungPlain waehrung = null;
        if (WaehrungsInfo != null)
        {
          waehrung = WaehrungsInfo.WaehrungPlainByKuerzel("");
        }

        this.IsoCurrencySymbol = waehrung != null ? waehrung.Kuerzel : DalraNexKonstanten.HAUSWAEHRUNG_DEFAULT;
      }
    }

    /// <summary>
    /// Ermittelt den vollen Waehrungs-Datensatz der Money.IsoCurrencySymbol.
    /// </summary>
    public IWaehrungPlain GetWaehrung()
    {
      return WaehrungsInfo.WaehrungPlainByKuerzel(this.IsoCurrencySymbol);
    }

    /// <summary>
    /// Currencies compare ignoring case, so "eur" plus "EUR" is allowed and the result keeps this
    /// instance's spelling.
    /// </summary>
    public Money Add(Money toAdd)
    {
      this.CheckSameCurrency(toAdd);
      return new Money(this.Amount + toAdd.Amount, this.IsoCurrencySymbol);
    }

    public Money Subtract(Money toSubtract)
    {
      this.CheckSameCurrency(toSubtract);
      return new Money(this.Amount - toSubtract.Amount, this.IsoCurrencySymbol);
    }

    /// <summary>
    /// Null or empty input yields default(Money): Amount zero and a null IsoCurrencySymbol, not the
    /// default currency.
    /// </summary>
    public static Money Sum(IEnumerable<Money> values)
    {
      if (values == null)
      {
        return default(Money);
      }

      var moneys = values.ToList();
      return moneys.Any() ? SumPrim(moneys) : default(Money);
    }

    private static Money SumPrim(List<Money> values)
    {
      // Seeds with zero in the first element's currency, so the + operator throws
      // InvalidCurrencyException at the first element with another currency.
      Money initValue = new Money(decimal.Zero, values.First().IsoCurrencySymbol);
      
      return values.AsEnumerable().Aggregate(initValue, (current, value) => current + value);
    }

    private void CheckSameCurrency(Money toAdd)
    {
      if (!this.IsSameCurrency(toAdd))
      {
        throw new InvalidCurrencyException("Werte mit unterschiedlichen Währungen können nicht addiert werden.");
      }
    }

    public Money Multiply(decimal value)
    {
      return new Money(this.Amount * value, this.IsoCurrencySymbol);
    }

    public Money Divide(decimal value)
    {
      // No rounding happens here: 12.50 / 3 keeps full decimal precision (4.1666…); a zero divisor
      // throws DivideByZeroException.
      return new Money(this.Amount / value, this.IsoCurrencySymbol);
    }

    public Money Round()
    {
      var decimalDigits = this.GetDecimalDigits();
      // Digits come from the currency, or 2 without WaehrungsInfo; midpoints round away from zero,
      // so 2.345 becomes 2.35 and -2.345 becomes -2.35.
      return new Money(Math.Round(this.Amount, decimalDigits, RoundingMode), this.IsoCurrencySymbol);
    }

    public Money Convert(string toCurrency, DateTime date)
    {
      // Runs before the same-currency shortcut, so a missing converter throws even when no
      // conversion is needed.
      this.VerifyCurrencyConverter();

      if (string.Compare(this.IsoCurrencySymbol, toCurrency, StringComparison.OrdinalIgnoreCase) == 0)
      {
        return new Money(this);
      }

      return new Money(WaehrungsConverter.Convert(this.Amount, this.IsoCurrencySymbol, toCurrency, date), toCurrency);
    }

    public string Format()
    {
      return this.Format(null);
    }

    /// <summary>
    /// Produces "&lt;number&gt; &lt;currency&gt;", using the display symbol when UseSymbol is set
    /// and an entry exists, otherwise the stored code.
    /// </summary>
    public string Format(WaehrungConversionParameter conversionParameter)
    {
      if (conversionParameter == null)
      {
        conversionParameter = this.DefaultWaehrungConversionParameter;
      }

      // Währung einmalig anfordern und die beiden Eigenschaftenen für ggf setzen des Currency-Symbols bereitstellen
      string waehrungOutput;
      var waehrung = GetWaehrung();
      if (conversionParameter.UseSymbol && waehrung != null)
      {
        waehrungOutput = waehrung.Symbol;
      }
      else
      {
        waehrungOutput = this.IsoCurrencySymbol;
      }

      if (conversionParameter.DefaultNrDecimalDigits)
      {
        // Writes NrDigits into the caller's parameter object, so the change stays visible to the
        // caller.
        conversionParameter.NrDigits = this.GetDecimalDigits();
      }

      var sc = new StringConversions();
      string amount = sc.FormatNumber(this.Amount, conversionParameter);

      return string.Format(CultureInfo.CurrentCulture, "{0} {1}", amount, waehrungOutput);
    }
    
    /// <summary>
    /// Without a default, falls back to zero in the default currency, unlike default(Money), whose
    /// code is null.
    /// </summary>
    private void SetDefaultValue(Money? defaultValue)
    {
      if (defaultValue.HasValue)
      {
        this.Amount = defaultValue.Value.Amount;
        this.IsoCurrencySymbol = defaultValue.Value.IsoCurrencySymbol;
      }
      else
      {
        this.Amount = decimal.Zero; // Per .NET Default-Verhalten
        this.SetIsoCurrencySymbolWithDefault("");
      }
    }

    /// <summary>
    /// Builds a new object on each read, so changing it never affects later calls.
    /// </summary>
    public WaehrungConversionParameter DefaultWaehrungConversionParameter
    {
      get
      {
        return new WaehrungConversionParameter()
        {
          UseSymbol = true,
          FormatString = string.Empty,
          FormatProvider = null,
          NrDigits = GetDecimalDigits()
        };
      }
    }

    private void VerifyCurrencyConverter()
    {
      if (WaehrungsConverter == null)
      {
        throw new InvalidCurrencyException(CurrencyNotDefinedMessage);
      }
    }

    private byte GetDecimalDigits()
    {
      if (WaehrungsInfo != null)
      {
        return WaehrungsInfo.GetDecimalDigits(this.IsoCurrencySymbol);
      }

      return DefaultNachkommaStellen;
    }

    private bool IsSameCurrency(Money other)
    {
      return string.Compare(this.IsoCurrencySymbol, other.IsoCurrencySymbol, StringComparison.OrdinalIgnoreCase) == 0;
    }

    public static Money operator +(Money a, Money b)
    {
      return a.Add(b);
    }

    public static Money operator -(Money a, Money b)
    {
      return a.Subtract(b);
    }

    public static Money operator *(Money money, decimal value)
    {
      return money.Multiply(value);
    }

    public static Money operator *(decimal value, Money money)
    {
      return money.Multiply(value);
    }

    public static Money operator /(Money money, decimal value)
    {
      return money.Divide(value);
    }

    /// <summary>
    /// Equal when codes match ignoring case and amounts are numerically equal, so 1.0 EUR equals
    /// 1.00 eur.
    /// </summary>
    public static bool operator ==(Money m1, Money m2)
    {
      return m1.IsSameCurrency(m2)
        && m1.Amount == m2.Amount;
    }

    public static bool operator !=(Money m1, Money m2)
    {
      return !(m1 == m2);
    }

    public override bool Equals(object obj)
    {
      if (!(obj is Money))
      {
        return false;
      }
      return Equals((Money) obj);
    }

    public override int GetHashCode()
    {
      // Uses the same case-insensitive comparer as equality so equal values hash alike; * binds
      // before ^, giving (amountHash * 397) ^ codeHash, and a null code contributes 0.
      return this.Amount.GetHashCode() * 397 ^ (this.IsoCurrencySymbol != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(this.IsoCurrencySymbol) : 0);
    }

    public bool Equals(Money other)
    {
      return this == other;
    }
  }
}
