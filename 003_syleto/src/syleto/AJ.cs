namespace syleto
{
    using System.Text;

    /// <summary>
    /// Writes a statement back as SQL for the data source: the text as the client wrote it, with
    /// the values given to its ? markers written in when the settings ask for it.
    /// </summary>
    internal class AJ
    {
        private Gb settings = new Gb();

        public static AJ J()
        {
            return new AJ();
        }

        // the writer for a data source's SQL dialect; the text is written as the client wrote it
        public static AJ C(string dialect)
        {
            return new AJ();
        }

        // the default settings
        public Gb i()
        {
            return new Gb();
        }

        public void eU(Gb settings)
        {
            this.settings = settings;
        }

        public string eM(Gv statement)
        {
            string text = statement.Text;
            if (!this.settings.Inline || text == null)
            {
                return text;
            }
            StringBuilder result = new StringBuilder(text);
            for (int index = statement.Markers.Count - 1; index >= 0; index--)
            {
                Sf marker = statement.Markers[index];
                if (marker.Filled && marker.Offset >= 0)
                {
                    result.Remove(marker.Offset, 1);
                    result.Insert(marker.Offset, fk.Literal(marker.Q()));
                }
            }
            return result.ToString();
        }
    }
}
