/*
 * Signals a busy replicate lock; ZX.O(string) turns it into a zero-row result.
 */
using System;

namespace syleto
{
    internal sealed class ZG : System.Exception
    {
        public ZG(string message)
            : base(message)
        {
        }
    }
}
