/*
 * Corrects m/z values using two known calibrant compounds found in each MS1 scan. It locates both
 * calibrants and confirms each by its first isotope peak. It takes the error as expected minus
 * measured, smooths it over up to 100 scans and fits a line through the two errors, then shifts
 * masses by that line. A scan missing either calibrant keeps the previous line; until one exists
 * nothing changes. The scalar overload shares the line for precursor values.
 */
namespace BrukerServiceCommon
{
    using System;
    using Nonlinear.RawDataReader.Interfaces;
    using WcfRawDataReaderService;

    public class MzCalibrator : IMzCalibrator
    {
        readonly ExponentialMovingAverage average1 = new ExponentialMovingAverage(100);
        readonly ExponentialMovingAverage average2 = new ExponentialMovingAverage(100);
        LineSection linearCalibrator;

        /// <summary>
        /// Masses must be sorted ascending because the peak search uses binary search; they are
        /// replaced in place.
        /// </summary>
        public void Calibrate(float[] masses, float[] intensities, ProfiledOrCentroided indicatedDataType)
        {
            CreateLinearCalibrator(masses, intensities, indicatedDataType);

            if (linearCalibrator != null)
            {
                for (int i = 0; i < masses.Length; i++)
                    masses[i] = (float)Calibrate(masses[i]);
            }
        }

        public double Calibrate(double mz)
        {
            if (linearCalibrator != null)
                mz += linearCalibrator.Y(mz);
            return mz;
        }

        void CreateLinearCalibrator(float[] masses, float[] intensities, ProfiledOrCentroided indicatedDataType)
        {
            var calibrantError1 = CalibrantError(CalibrationMz1, CalibrationCharge1, masses, intensities, indicatedDataType);
            var calibrantError2 = CalibrantError(CalibrationMz2, CalibrationCharge2, masses, intensities, indicatedDataType);
            // Both averages update only together, so they always cover the same scans.
            if (!Double.IsNaN(calibrantError1) && !Double.IsNaN(calibrantError2))
            {
                var y1 = average1.Update(calibrantError1);
                var y2 = average2.Update(calibrantError2);
                linearCalibrator = new LineSection(CalibrationMz1, y1, CalibrationMz2, y2);
            }
        }

        double CalibrantError(double calibrantMz, int calibrantCharge, float[] masses, float[] intensities, ProfiledOrCentroided indicatedDataType)
        {
            // Divided by the charge, the isotope mass spacing gives the m/z step to the next isotope
            // peak.
            const double isotopeMassSpacing = 1.0033548378;
            var calibrantPeak = CreatePeak(calibrantMz, masses, intensities, indicatedDataType);
            var isotopePeak = CreatePeak(calibrantMz + isotopeMassSpacing / calibrantCharge, masses, intensities, indicatedDataType);
            // The intensity cutoff applies to the calibrant peak only, not to its isotope.
            if (isotopePeak == null || calibrantPeak == null || calibrantPeak.Intensity < IntensityCutoff)
                return Double.NaN;

            // Compares the measured isotope spacing with the expected one; the scan is rejected
            // when the isotope peak sits more than a tenth of the window closer or further.
            var dMz = calibrantPeak.MZ - isotopePeak.MZ + isotopeMassSpacing / calibrantCharge;
            // For charge 2 the spacing is about 0.5017. A calibrant at 500.000 and an isotope at
            // 500.500 give dMz 0.0017, which is within a tenth of a 0.05 window (0.005).
            if (Math.Abs(dMz) > MzWindow / 10)
                return Double.NaN;

            // Positive when the peak reads low: expected 500.000 and measured 499.998 give +0.002.
            return calibrantMz - calibrantPeak.MZ;
        }

        PeakPoint CreatePeak(double calibrantMz, float[] masses, float[] intensities, ProfiledOrCentroided indicatedDataType)
        {
            switch (indicatedDataType)
            {
                case ProfiledOrCentroided.Profiled: return CreateProfiledPeak(calibrantMz, masses, intensities);
                case ProfiledOrCentroided.Centroided: return CreateCentroidedPeak(calibrantMz, masses, intensities);
                // Any other data type finds no peak, so the calibrant error becomes NaN.
                default: return null;
            }
        }

        PeakPoint CreateCentroidedPeak(double calibrantMz, float[] masses, float[] intensities)
        {
            var maxIndex = FindPeakIndex(calibrantMz, masses, intensities);
            if (maxIndex < 0)
                return null;

            return new PeakPoint { MZ = masses[maxIndex], Intensity = intensities[maxIndex] };
        }

        PeakPoint CreateProfiledPeak(double calibrantMz, float[] masses, float[] intensities)
        {
            var maxIndex = FindPeakIndex(calibrantMz, masses, intensities);
            if (maxIndex < 0)
                return null;

            // The peak runs outward from the apex while intensities strictly fall.
            var minIndex = FindPeakEdgeIndex(maxIndex, intensities, -1);
            var maxEdgeIndex = FindPeakEdgeIndex(maxIndex, intensities, +1);

            var builder = new PeakModelBuilder();
            for (var j = minIndex; j <= maxEdgeIndex; j++)
                builder.Add(new LcmsSample(masses[j], intensities[j]), false);

            // An apex with no lower neighbour on either side gives no peak.
            if (minIndex == maxEdgeIndex)
                return null;

            var model = builder.CreatePeakModel();
            return new PeakPoint { MZ = model.MZ, Intensity = model.Intensity };
        }

        static int FindPeakEdgeIndex(int startIndex, float[] intensities, int delta)
        {
            // With intensities 1, 3, 5, 4, 4, 2 and start 2, the left walk ends at 0 and the right
            // walk at 3, since the equal 4 stops it.
            var previousIndex = startIndex;
            for (var nextIndex = startIndex + delta;
                nextIndex >= 0 && nextIndex < intensities.Length && intensities[nextIndex] < intensities[previousIndex];
                previousIndex = nextIndex, nextIndex += delta)
            { }

            return previousIndex;
        }

        int FindPeakIndex(double calibrantMz, float[] masses, float[] intensities)
        {
            // Searches masses from calibrantMz - MzWindow up to just below calibrantMz + MzWindow
            // for the most intense point, keeping the first on ties; -1 means the window held no
            // points.
            var start = FindIndex(calibrantMz - MzWindow, masses);
            var maxIndex = -1;
            var max = float.MinValue;
            for (var i = start; i < masses.Length && masses[i] < (float)calibrantMz + MzWindow; i++)
                if (intensities[i] > max)
                {
                    maxIndex = i;
                    max = intensities[i];
                }

            return maxIndex;
        }

        public static int FindIndex(double value, float[] masses)
        {
            // Gives the index of a match or the insertion point: 250 in 100, 200, 300 gives 2.
            // With duplicates, BinarySearch may return any of them.
            var startIndex = Array.BinarySearch(masses, (float)value);
            if (startIndex < 0)
                startIndex = ~startIndex;
            return startIndex;
        }

        public double IntensityCutoff { get; set; }
        /// <summary>
        /// Half-width of the peak search; a tenth of it is the allowed isotope-spacing deviation.
        /// </summary>
        public double MzWindow { get; set; }

        public double CalibrationMz1 { get; set; }
        public double CalibrationMz2 { get; set; }

        public int CalibrationCharge1 { get; set; }
        public int CalibrationCharge2 { get; set; }

        class PeakPoint
        {
            public float MZ { get; set; }
            public float Intensity { get; set; }
        }
    }
}
