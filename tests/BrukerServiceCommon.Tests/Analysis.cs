// The dumps write to Console, which the tests capture one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BrukerServiceCommon.Tests
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Writes analysis folders for the EDAL stand-in, and the parameter bytes that a host sends.
    /// </summary>
    static class Analysis
    {
        public const double ProfileSkew = 0.05 / 24;

        /// <summary>
        /// One line a spectrum: retention time, stage, polarity, isolation m/z, line peaks,
        /// profile points.
        /// </summary>
        public static string Write(params string[] spectra)
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "sample.d");
            Directory.CreateDirectory(folder);
            File.WriteAllLines(Path.Combine(folder, "analysis.tsv"), spectra);
            return folder;
        }

        /// <summary>
        /// Line peaks of intensity 10 at each m/z, or profile peaks of six points 0.01 apart with
        /// the apex at each m/z, zero at the left end and a flat tail at the right, skewed so that
        /// the intensity-weighted mean up to the tail's first point lies ProfileSkew above the apex.
        /// </summary>
        public static string Peaks(bool profile, params double[] mzs)
        {
            var intensities = profile ? new[] { 0, 5, 10, 8, 1, 1 } : new[] { 10 };
            return String.Join(" ", mzs.SelectMany(mz => intensities.Select((intensity, i) =>
                String.Format(CultureInfo.InvariantCulture, "{0}:{1}", mz + 0.01 * (i - Array.IndexOf(intensities, 10)), intensity))));
        }

        /// <summary>
        /// Calibrants 300 (charge 1) and 600 (charge 2), intensity cutoff 1, m/z window 0.1.
        /// </summary>
        public static byte[] Parameters(bool profile, bool calibrate)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write((byte)(profile ? 1 : 0));
            writer.Write(0);
            writer.Write(calibrate);
            writer.Write(1.0);
            writer.Write(0.1);
            writer.Write(300.0);
            writer.Write(600.0);
            writer.Write(1);
            writer.Write(2);
            return stream.ToArray();
        }
    }
}
