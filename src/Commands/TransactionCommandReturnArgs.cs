/*
 * Holds one untyped result object that a handler can set and the caller read.
 */
namespace Rendazo.DalraNex.Services.Commands
{
	public class TransactionCommandReturnArgs
	{
		#region --- Public Properties ---
		public object Result { get; set; }
		#endregion
	}
}
