/*
 * Reader with no scans, put in place when opening fails so the service can keep calling it; each
 * ConversionDetails read returns a new, empty source.
 */
namespace BrukerServiceCommon
{
    using WcfRawDataReaderService;

    public class FailedBrukerFolderReader : IBrukerDataReader
    {
        public bool MoveNext() { return false; }

        public RemoteSideScanData Current { get { return null; } }

        public ConversionDetailsSource ConversionDetails
        {
            get
            {
                return new ConversionDetailsSource();
            }
        }
    }
}
