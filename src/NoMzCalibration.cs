/*
 * Calibrator that changes nothing, used when calibration is off and by the debug path in
 * ServiceRunner.
 */
namespace BrukerServiceCommon
{
    using Nonlinear.RawDataReader.Interfaces;

    public class NoMzCalibration : IMzCalibrator
    {
        public void Calibrate(float[] masses, float[] intensities, ProfiledOrCentroided indicatedDataType)
        { }

        public double Calibrate(double mz)
        {
            return mz;
        }
    }
}
