/*
 * Declares iQu, a StringWriter subclass with no members of its own.
 */
namespace syleto
{
    using System.IO;

    // StringWriter helper
    internal class iQu : StringWriter
    {
        public iQu()
            : base()
        {
         
        }
    }
}
