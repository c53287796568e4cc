/*
 * Adapts the reader to the RemoteSideReaderService hooks. OpenReader decodes the parameters and
 * builds a calibrating BrukerFolderReader. ReaderMoveNext advances it and forwards its conversion
 * details, and CloseReader drops it.
 */
namespace BrukerServiceCommon
{
    using System;
    using System.IO;
    using System.Linq;
    using Nonlinear.RawDataReader.Interfaces;
    using WcfRawDataReaderService;

    public class FolderReaderService : RemoteSideReaderService
    {
        IBrukerDataReader reader;

        protected override void OpenReader(string fileName, byte[] parameters)
        {
            // Must run first: it strips the leading data-type byte so the calibration settings
            // start at the front of the array.
            var dataTypeParameters = DataTypeParameters.Deserialize(ref parameters);
            var calibrationParameters = MzCalibratorParameters.Deserialize(parameters);

            if (calibrationParameters.PerformCalibration)
                AddInformationDetails(new ConversionDetailsMessage(calibrationParameters.ToParameterStringTable()));

            try
            {
                reader = new BrukerFolderReader(new FileInfo(fileName), calibrationParameters.CreateCalibrator(), dataTypeParameters.ExpectedDataType);
            }
            catch (Exception ex)
            {
                // Set before the error is classified, so the reader is never left null, even when
                // the exception is rethrown. A missing vendor library becomes an error message
                // instead of an exception.
                reader = new FailedBrukerFolderReader();
                if (LooksLikeCompassNotInstalledException(ex))
                    AddNeedCompassXtractMessage();
                else
                    throw;
            }
        }

        void AddNeedCompassXtractMessage()
        {
            AddErrorDetails(new ConversionDetailsMessage("To import Bruker data, you must install CompassXtract 32-bit v3.1.2 or greater from Bruker.", Tuple.Create(new Uri("faq://vendor.example/CompassXtractInstall"), "Download CompassXtract")));
        }

        /// <summary>
        /// Recognises the missing library only by text in the exception message, matching either of
        /// two patterns.
        /// </summary>
        static bool LooksLikeCompassNotInstalledException(Exception ex)
        {
            if (ex.Message.Contains("[CompassDataImpl::ctor]")
                && ex.Message.Contains("EDAL.MSAnalysisClass")
                && ex.Message.Contains("EDAL.IMSAnalysis2"))
                return true;

            if (ex.Message.Contains("[pwiz::CLI::msdata::ReaderList::read] Unknown exception"))
                return true;

            return false;
        }

        protected override bool ReaderMoveNext()
        {
            var result = reader.MoveNext();
            // Forwarded after every step, including the final false one, which is when EdalReader
            // adds its blank-scan warning.
            ConsumeConversionDetails(reader.ConversionDetails);
            return result;
        }

        protected override RemoteSideScanData ReaderCurrentScan { get { return reader.Current; } }

        public override bool RequiresBackgroundProcessing { get { return false; } }

        protected override void CloseReader()
        {
            reader = null;
        }
    }
}
