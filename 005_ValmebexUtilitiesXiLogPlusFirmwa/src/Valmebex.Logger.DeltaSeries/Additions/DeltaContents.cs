using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Additions
{
    /// <summary>
    /// One file in the logger's file store
    /// </summary>
    public class DeltaContents
    {
        public DeltaContents(string name, long size)
        {
            Name = name;
            Size.Value = size;
        }

        public string Name { get; private set; }

        public readonly DeltaField<long> Size = new DeltaField<long>("Size");
    }

    /// <summary>
    /// An event that the logger reported while it answered a command (a reply line that starts with '!')
    /// </summary>
    public class EventReport
    {
        public EventReport(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }
}
