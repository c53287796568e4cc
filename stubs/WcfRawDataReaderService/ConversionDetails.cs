// Stand-in for the conversion details of the maker's WcfRawDataReaderService library, which is
// not to be had: the messages that go to the host with the scans.
namespace WcfRawDataReaderService
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class ConversionDetailsMessage
    {
        public ConversionDetailsMessage(string text)
            : this(text, null)
        { }

        public ConversionDetailsMessage(string text, Tuple<Uri, string> link)
        {
            Text = text;
            Link = link;
        }

        /// <summary>
        /// Information, Warning or Error: set by the service as it takes the message.
        /// </summary>
        public string Kind { get; internal set; }

        public string Text { get; private set; }

        public Tuple<Uri, string> Link { get; private set; }
    }

    /// <summary>
    /// Keeps a reader's warnings until the service consumes them.
    /// </summary>
    public class ConversionDetailsSource
    {
        readonly List<ConversionDetailsMessage> warnings = new List<ConversionDetailsMessage>();

        /// <summary>
        /// The flag's meaning is not known here: the only caller passes false, and it is ignored.
        /// </summary>
        public void AddWarning(string text, bool unusedFlag)
        {
            warnings.Add(new ConversionDetailsMessage(text));
        }

        internal List<ConversionDetailsMessage> TakeWarnings()
        {
            var taken = warnings.ToList();
            warnings.Clear();
            return taken;
        }
    }

    /// <summary>
    /// Builds a table of one line an entry, indented by its level.
    /// </summary>
    public class ConversionDetailsMessageBuilder
    {
        readonly List<string> lines = new List<string>();

        public void Add(int level, string text)
        {
            lines.Add(new string(' ', 2 * level) + text);
        }

        public void AddFormat(int level, string format, params object[] args)
        {
            Add(level, String.Format(format, args));
        }

        public override string ToString()
        {
            return String.Join(Environment.NewLine, lines);
        }
    }
}
