/*
 * Passes a numeric code and message unchanged to the dGv base.
 */
namespace syleto
{
	internal class CodedResponse : dGv
	{
		public CodedResponse(int code, string message) : base(code, message)
		{
		}
	}
}
