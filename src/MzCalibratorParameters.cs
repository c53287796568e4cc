/*
 * Reads the m/z calibration settings from the parameter bytes that follow the data-type byte. It
 * then builds the matching calibrator and a readable summary for the conversion details.
 */
namespace BrukerServiceCommon
{
    using System.IO;
    using WcfRawDataReaderService;

    public class MzCalibratorParameters
    {
        double intensityCutoff;
        double mzWindow;
        double calibrationMz1;
        double calibrationMz2;
        int charge1;
        int charge2;

        public bool PerformCalibration { get; private set; }

        MzCalibratorParameters()
        { }

        /// <summary>
        /// Layout, little-endian: a 4-byte integer that is read and discarded, a 1-byte flag, four
        /// 8-byte doubles and two 4-byte integers, 45 bytes in all. A shorter array makes
        /// BinaryReader throw EndOfStreamException.
        /// </summary>
        public static MzCalibratorParameters Deserialize(byte[] data)
        {
            var calibratorParameters = new MzCalibratorParameters();
            var reader = new BinaryReader(new MemoryStream(data));

            reader.ReadInt32();

            // All fields are read whatever the flag, so the layout stays fixed.
            calibratorParameters.PerformCalibration = reader.ReadBoolean();
            calibratorParameters.intensityCutoff = reader.ReadDouble();
            calibratorParameters.mzWindow = reader.ReadDouble();
            calibratorParameters.calibrationMz1 = reader.ReadDouble();
            calibratorParameters.calibrationMz2 = reader.ReadDouble();
            calibratorParameters.charge1 = reader.ReadInt32();
            calibratorParameters.charge2 = reader.ReadInt32();

            return calibratorParameters;
        }

        /// <summary>
        /// Each call builds a new calibrator, whose smoothing state starts empty.
        /// </summary>
        public IMzCalibrator CreateCalibrator()
        {
            if (!PerformCalibration)
                return new NoMzCalibration();

            return new MzCalibrator
            {
                IntensityCutoff = intensityCutoff,
                MzWindow = mzWindow,
                CalibrationMz1 = calibrationMz1,
                CalibrationMz2 = calibrationMz2,
                CalibrationCharge1 = charge1,
                CalibrationCharge2 = charge2
            };
        }

        public string ToParameterStringTable()
        {
            // Lists the threshold, the window and each compound's m/z and charge, or a single line
            // when calibration is off.
            if (!PerformCalibration)
                return "No m/z calibration";

            var table = new ConversionDetailsMessageBuilder();
            table.Add(0, "m/z calibration");
            table.AddFormat(1, "Intensity threshold: {0}", intensityCutoff);
            table.AddFormat(1, "m/z window: {0}", mzWindow);
            AppendCompound(table, 1, calibrationMz1, charge1);
            AppendCompound(table, 2, calibrationMz2, charge2);
            return table.ToString();
        }

        static void AppendCompound(ConversionDetailsMessageBuilder table, int compound, double mz, int charge)
        {
            // Adds one compound's number, m/z and charge.
            table.AddFormat(1, "Compound {0}", compound);
            table.AddFormat(2, "m/z: {0}", mz);
            table.AddFormat(2, "charge: {0}", charge);
        }
    }
}
