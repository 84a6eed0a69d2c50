namespace syleto
{
    using System.Windows.Forms;

    /// <summary>
    /// The About box: product, vendor, site and version.
    /// </summary>
    internal static class iGm
    {
        public static void V()
        {
            iQy product = new iQy();
            string version = typeof(iGm).Assembly.GetName().Version.ToString();
            MessageBox.Show(product.k + " " + product.L + "\n" + "Version " + version + "\n" + product.d, "About " + product.L, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
