/*
 * The array overload corrects masses in place; the scalar overload maps a single m/z, such as a
 * precursor.
 */
namespace BrukerServiceCommon
{
    using Nonlinear.RawDataReader.Interfaces;

    public interface IMzCalibrator
    {
        void Calibrate(float[] masses, float[] intensities, ProfiledOrCentroided indicatedDataType);
        double Calibrate(double mz);
    }
}
