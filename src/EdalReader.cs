/*
 * Reads spectra from an analysis through EDAL and turns each into a RemoteSideScanData with one
 * mass array and one intensity array. MoveNext steps through spectrum indices 1 to Count and skips
 * spectra with no points. ProcessScan tallies MS1 scans so that, at the end of a Profiled read, it
 * can add a warning when nearly all of them were blank. A NaN precursor m/z marks an MS1 scan
 * everywhere downstream.
 */
namespace BrukerServiceCommon
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using Nonlinear.RawDataReader.Interfaces;
    using WcfRawDataReaderService;

    public class EdalReader : IBrukerDataReader
    {
        readonly EDAL.IMSAnalysis analysis;
        readonly EDAL.IMSSpectrumCollection spectra;

        int currentScanNumber;
        readonly ConversionDetailsSource conversionDetails = new ConversionDetailsSource();
        int totalMsScans;
        int blankMsScans;
        int highestNonEmptyScanIndex;
        readonly ProfiledOrCentroided expectedMsDataType;

        public EdalReader(FileSystemInfo analysisFile, ProfiledOrCentroided expectedMsDataType)
        {
            var analysisPath = analysisFile.FullName;
            // A .baf or .yep file is opened through its containing folder; the extension
            // comparison is case-sensitive.
            if (analysisFile.Extension == ".baf" || analysisFile.Extension == ".yep")
                analysisPath = Path.GetDirectoryName(analysisFile.FullName);

            this.expectedMsDataType = expectedMsDataType;
            // Creates the COM object by class id; where there is no COM the class id gives no type
            // and the stand-in in stubs/EDAL is created instead.
            analysis = (EDAL.MSAnalysis)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("012A4BEB-99EC-4A65-A4AF-7D09A20B5034")) ?? typeof(EDAL.MSAnalysisClass));

            // Opening happens in the constructor, so failures surface there, where
            // FolderReaderService can catch them.
            analysis.Open(analysisPath);
            spectra = analysis.MSSpectrumCollection;
        }

        public RemoteSideScanData Current { get; private set; }

        public ConversionDetailsSource ConversionDetails
        {
            get { return conversionDetails; }
        }

        public bool MoveNext()
        {
            RemoteSideScanData nextRetainedScan = null;
            // The pre-increment makes the first read use index 1 and stops once Count is passed;
            // later calls keep incrementing and keep returning false.
            while (nextRetainedScan == null && ++currentScanNumber <= spectra.Count)
            {
                var scan = ReadCurrentScan();
                // Only spectra with no points are skipped; spectra whose points all have zero
                // intensity are kept and counted as blank below.
                nextRetainedScan = scan.Masses[0].Length > 0 ? scan : null;
            }

            Current = nextRetainedScan;
            return ProcessScan(Current);
        }

        public static EDAL.IsolationModes IsoUnknown = EDAL.IsolationModes.IsolMode_Unknown;

        bool ProcessScan(RemoteSideScanData scan)
        {
            if (scan != null)
                if (Double.IsNaN(scan.RemoteScanDescription.PrecursorMz))
                {
                    totalMsScans++;
                    var hasNonEmptyIntensities = scan.Intensities.Any(x => x.Any(y => y > 0));
                    if (hasNonEmptyIntensities)
                        highestNonEmptyScanIndex = currentScanNumber;
                    else
                        blankMsScans++;
                }

            // Runs once the end is reached. With Profiled data, if no MS1 scan after scan 1 had a
            // positive intensity, the warning reports the blank count: for example 49 of 50 when
            // only scan 1 had signal, or 0 of 0 for a file with no MS1 scans.
            if (scan == null && expectedMsDataType == ProfiledOrCentroided.Profiled && highestNonEmptyScanIndex <= 1)
                conversionDetails.AddWarning(
                    $"{blankMsScans} of {totalMsScans} MS1 scans were empty. This can happen when reading Profiled data in newer versions of CompassXtract. Import this data into a new experiment with the data type set to Centroided.", false);

            return scan != null;
        }

        RemoteSideScanData ReadCurrentScan()
        {
            var spectrum = spectra[currentScanNumber];
            var rt = TimeSpan.FromSeconds(spectrum.RetentionTime);
            var precursorMz = ReadPrecursorMz(spectrum);
            var polarity = ReadPolarity(spectrum);

            var spectrumValues = ReadSpectrum(spectrum, expectedMsDataType);

            // For MSn scans, a Profiled read that returns no points falls back to the line
            // spectrum. Item3 then reports Centroided, so the calibrator and the consumer see the
            // type actually read.
            if (expectedMsDataType == ProfiledOrCentroided.Profiled && !Double.IsNaN(precursorMz) && spectrumValues.Item1.Length == 0)
            {
                var centroidValues = ReadSpectrum(spectrum, ProfiledOrCentroided.Centroided);
                if (centroidValues.Item1.Length != 0)
                    spectrumValues = centroidValues;
            }

            var currentScan = new RemoteSideScanData();
            currentScan.RemoteScanDescription = new RemoteSideScanDescription
            {
                ScanNumber = currentScanNumber,
                RetentionTime = rt,
                IonizationPolarity = polarity,
                PrecursorMz = precursorMz,
                IndicatedDataType = spectrumValues.Item3,
                PercentComplete = (int)Math.Round(currentScanNumber * 100.0 / spectra.Count),
            };

            currentScan.Masses = new[] { spectrumValues.Item1 };
            currentScan.Intensities = new[] { spectrumValues.Item2 };
            return currentScan;
        }

        static double ReadPrecursorMz(EDAL.IMSSpectrum spectrum)
        {
            var stage = spectrum.MSMSStage;

            double precursorMz = Double.NaN;
            // MS1 spectra keep NaN; an MSn spectrum with empty isolation data also stays NaN and
            // is then treated as MS1.
            if (stage > 1)
            {
                object masses;
                Array filters;
                spectrum.GetIsolationData(out masses, out filters);
                var masses2d = (double[,])masses;
                if (masses2d.GetLength(0) > 0 && masses2d.GetLength(1) > 0)
                    precursorMz = masses2d[0, 0];
            }

            return precursorMz;
        }

        static Tuple<float[], float[], ProfiledOrCentroided> ReadSpectrum(EDAL.IMSSpectrum spectrum, ProfiledOrCentroided dataType)
        {
            var spectrumType = dataType == ProfiledOrCentroided.Profiled ? EDAL.SpectrumTypes.SpectrumType_Profile : EDAL.SpectrumTypes.SpectrumType_Line;
            object pMassesOut;
            object pIntensitiesOut;
            var pointCount = spectrum.GetMassIntensityValues(spectrumType, out pMassesOut, out pIntensitiesOut);
            var pMasses = new double[0];
            var pIntensities = new double[0];
            // A count of zero or less yields empty arrays without touching the out values; kept
            // values are narrowed from double to float.
            if (pointCount > 0)
            {
                pMasses = (double[])pMassesOut;
                pIntensities = (double[])pIntensitiesOut;
            }
            return Tuple.Create(pMasses.Select(m => (float)m).ToArray(), pIntensities.Select(m => (float)m).ToArray(), dataType);
        }

        static Polarity ReadPolarity(EDAL.IMSSpectrum spectrum)
        {
            switch (spectrum.Polarity)
            {
                case EDAL.SpectrumPolarity.IonPolarity_Negative:
                    return Polarity.Negative;
                case EDAL.SpectrumPolarity.IonPolarity_Positive:
                    return Polarity.Positive;
                case EDAL.SpectrumPolarity.IonPolarity_Unknown:
                // Any value other than the two known polarities maps to Unknown.
                default:
                    return Polarity.Unknown;
            }
        }
    }
}
