/*
 * Passes an integer code and a reason string unchanged to the dHQ base constructor.
 */
using syleto;
namespace SQLBroker
{
	internal sealed class CodedReason : dHQ
	{
		public CodedReason(int What, string Reason) : base(What, Reason)
		{
		}
	}
}
