/*
 * Concrete internal type that forwards a numeric code and message unchanged to CodeMessageBase.
 */
namespace Core
{
    internal class CodeMessage : CodeMessageBase
    {
        public CodeMessage(int code, string message) : base(code, message)
        {
        }
    }
}
