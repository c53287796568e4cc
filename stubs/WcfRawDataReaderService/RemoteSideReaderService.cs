// Stand-in for the service base of the maker's WcfRawDataReaderService library, which is not to
// be had: the calls that the host makes through Server, and the details gathered for it.
namespace WcfRawDataReaderService
{
    using System.Collections.Generic;
    using System.Linq;

    public abstract class RemoteSideReaderService
    {
        readonly List<ConversionDetailsMessage> details = new List<ConversionDetailsMessage>();

        protected abstract void OpenReader(string fileName, byte[] parameters);

        protected abstract bool ReaderMoveNext();

        protected abstract RemoteSideScanData ReaderCurrentScan { get; }

        public abstract bool RequiresBackgroundProcessing { get; }

        protected abstract void CloseReader();

        protected void AddInformationDetails(ConversionDetailsMessage message)
        {
            AddDetails("Information", message);
        }

        protected void AddErrorDetails(ConversionDetailsMessage message)
        {
            AddDetails("Error", message);
        }

        /// <summary>
        /// Moves the source's warnings here, so that each reaches the host once.
        /// </summary>
        protected void ConsumeConversionDetails(ConversionDetailsSource source)
        {
            foreach (var warning in source.TakeWarnings())
                AddDetails("Warning", warning);
        }

        void AddDetails(string kind, ConversionDetailsMessage message)
        {
            message.Kind = kind;
            details.Add(message);
        }

        public void Open(string fileName, byte[] parameters)
        {
            OpenReader(fileName, parameters);
        }

        public bool MoveNext()
        {
            return ReaderMoveNext();
        }

        public RemoteSideScanData CurrentScan
        {
            get { return ReaderCurrentScan; }
        }

        public void Close()
        {
            CloseReader();
        }

        /// <summary>
        /// The details gathered since the last call.
        /// </summary>
        public List<ConversionDetailsMessage> TakeConversionDetails()
        {
            var taken = details.ToList();
            details.Clear();
            return taken;
        }
    }
}
