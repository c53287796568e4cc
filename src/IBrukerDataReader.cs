/*
 * MoveNext advances and reports whether a scan is in Current; ConversionDetails gathers messages
 * for the service.
 */
namespace BrukerServiceCommon
{
    using WcfRawDataReaderService;

    public interface IBrukerDataReader
    {
        bool MoveNext();

        RemoteSideScanData Current { get; }

        ConversionDetailsSource ConversionDetails { get; }
    }
}
