/*
 * Builds a Konto for currency rates. Its name comes from TransactionType.Devisen, both IDs derive
 * from DEVISEN_FAKEACCOUNT_ID, and OnlineZugang is 0.
 */
using System.Globalization;
using Rendazo.DalraNex.LetsTrade.Constanten;
using Rendazo.DalraNex.Services.Base.Helper;
using Rendazo.DalraNex.Services.PocoEntities;

namespace Rendazo.DalraNex.Services.WaehrungsHelper
{
	public class WaehrungUtils
	{
		public Konto CreateDummyDevisenKonto()
		{
			var result = new Konto
			             {
				             Kontoname = TransactionType.Devisen.ConvertEnumToString(),
				             KontaktID = string.Format(CultureInfo.InvariantCulture, "{0}_DevisenKurse", DalraNexKonstanten.DEVISEN_FAKEACCOUNT_ID),
				             KontoID = DalraNexKonstanten.DEVISEN_FAKEACCOUNT_ID,
				             OnlineZugang = 0
			             };

			return result;
		}
	}
}
