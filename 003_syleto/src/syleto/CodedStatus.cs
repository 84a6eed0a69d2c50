/*
 * Three constructors forward to dGv: code zero, code with message, or message alone.
 */
namespace syleto
{
	internal class CodedStatus : dGv
	{
		public CodedStatus() : base(0)
		{
		}
		public CodedStatus(int code, string message) : base(code, message)
		{
		}
		public CodedStatus(string message) : base(message)
		{
		}
	}
}
