/*
 * Wraps EdalReader and passes each scan it yields through the calibrator before exposing it. MS1
 * scans, marked by a NaN precursor m/z, get their mass arrays corrected in place. Later-stage
 * scans only get their precursor m/z mapped; with MzCalibrator that mapping uses the line built
 * from the most recent MS1 scan that produced one.
 */
namespace BrukerServiceCommon
{
    using System;
    using System.IO;
    using Nonlinear.RawDataReader.Interfaces;
    using WcfRawDataReaderService;

    public class BrukerFolderReader : IBrukerDataReader
    {
        readonly IBrukerDataReader reader;
        readonly IMzCalibrator calibrator;

        public BrukerFolderReader(FileSystemInfo file, IMzCalibrator calibrator, ProfiledOrCentroided expectedMsDataType)
        {
            this.calibrator = calibrator;
            this.reader = new EdalReader(file, expectedMsDataType);
        }

        public bool MoveNext()
        {
            var result = reader.MoveNext();
            // When the inner reader is exhausted, Current keeps the last processed scan.
            if (result)
                Current = PostProcessScan(reader.Current);

            return result;
        }

        public RemoteSideScanData Current { get; private set; }

        public ConversionDetailsSource ConversionDetails
        {
            get { return reader.ConversionDetails; }
        }

        protected RemoteSideScanData PostProcessScan(RemoteSideScanData scan)
        {
            if (Double.IsNaN(scan.RemoteScanDescription.PrecursorMz))
            {
                for (int i = 0; i < scan.Masses.Length; i++)
                    calibrator.Calibrate(scan.Masses[i], scan.Intensities[i], scan.RemoteScanDescription.IndicatedDataType);
            }

            else
                scan.RemoteScanDescription.PrecursorMz = calibrator.Calibrate(scan.RemoteScanDescription.PrecursorMz);

            return scan;
        }
    }
}
