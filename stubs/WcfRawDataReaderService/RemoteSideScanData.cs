// Stand-in for the scan types of the maker's WcfRawDataReaderService library, which is not to be
// had: one scan as it goes to the host.
namespace WcfRawDataReaderService
{
    using System;
    using Nonlinear.RawDataReader.Interfaces;

    public class RemoteSideScanData
    {
        public RemoteSideScanDescription RemoteScanDescription { get; set; }

        public float[][] Masses { get; set; }

        public float[][] Intensities { get; set; }
    }

    public class RemoteSideScanDescription
    {
        public int ScanNumber { get; set; }

        public TimeSpan RetentionTime { get; set; }

        public Polarity IonizationPolarity { get; set; }

        public double PrecursorMz { get; set; }

        public ProfiledOrCentroided IndicatedDataType { get; set; }

        public int PercentComplete { get; set; }
    }
}
