namespace syleto
{
    using System.Diagnostics;

    /// <summary>
    /// One line of the admin window's log pane: its level and its text.
    /// </summary>
    internal sealed class iHp
    {
        public TraceEventType R;
        public string H;
    }
}
