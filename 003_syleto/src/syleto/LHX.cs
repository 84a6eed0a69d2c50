namespace syleto {
    using System.Text;

    /// <summary>
    /// Fixed text encodings of the TDS protocol: x is the two-byte little-endian form used for
    /// names, procedure texts and national character values.
    /// </summary>
    internal sealed class LHX {

        public static readonly Encoding x = Encoding.Unicode;
    }
}
