/*
 * Holds a fixed IBAN mask: 34 placeholder characters in groups of four.
 */
namespace Rendazo.DalraNex.Services
{
	public class MaskPattern
	{
		public const string IbanMaskPattern = "CCCC CCCC CCCC CCCC CCCC CCCC CCCC CCCC CC";
	}
}
