/*
 * Checks ServiceRunner's DEBUG dump by capturing Console.Out while ServiceRunner.Run runs
 * in-process. The unhandled-exception check starts the built BrukerService.dll as its own process
 * instead.
 */
namespace BrukerServiceCommon.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using Xunit;

    public class ServiceRunnerTests
    {
        /// <summary>
        /// Console.Out is shared, so it is restored in finally even when Run throws. The
        /// assembly-wide attribute keeps the tests from running in parallel over it.
        /// </summary>
        static string Dump(bool legacy, params string[] args)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                ServiceRunner.Run(args, legacy);
            }
            finally
            {
                Console.SetOut(console);
            }

            return output.ToString();
        }

        [Fact]
        public void ProfileDumpSkipsEmptyScansAndFallsBackToLineDataForMsn()
        {
            var folder = Analysis.Write(
                "6\t1\t+\t\t100:5\t99.9:1 100:5 100.1:1",
                "12\t1\t+\t\t\t",
                "18\t2\t-\t450.25\t150:3\t");

            // The arguments are mode, folder and data type. The scan at 12 s has no points and
            // must not be dumped. The MSn scan has no profile points, so it falls back to line
            // data, which is Centroided (1). Its polarity Negative is also 1.
            var dump = Dump(false, "DEBUG", folder, "Profile");

            Assert.Contains("Scannumber edal:1", dump);
            Assert.DoesNotContain("Scannumber edal:2", dump);
            var msn = dump.Substring(dump.IndexOf("Scannumber edal:3"));
            Assert.Contains("IonizationPolarity edal:1", msn);
            Assert.Contains("IndicatedDataType edal:1", msn);
            Assert.Contains("Masses.Length edal:1", msn);
            // Progress is per scan: the first of three is 33%, the last is 100%.
            Assert.Contains("33% complete", dump);
            Assert.Contains("100% complete", msn);
        }

        [Fact]
        public void LegacyDumpOfBafFileReadsLineDataAndPrintsPointCounts()
        {
            var folder = Analysis.Write("6\t1\t+\t\t100:5 200:7\t99.9:1 100:5 100.1:1");

            // A path to analysis.baf inside the folder works as well, and "centroid" in lower case
            // selects the two line peaks.
            var dump = Dump(true, "DEBUG", Path.Combine(folder, "analysis.baf"), "centroid");

            Assert.Contains("IndicatedDataType edal:1", dump);
            Assert.Contains("Masses.Length edal:2", dump);
            Assert.Contains("Intensities.Length edal:2", dump);
        }

        [Fact]
        public void UncaughtExceptionIsReportedUnderTheLoaderName()
        {
            // A missing folder makes Run throw uncaught, so the process exits nonzero. The
            // reporter's standard error line must carry the loader's name and the path.
            var start = new ProcessStartInfo("dotnet") { RedirectStandardError = true };
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "BrukerService.dll"), "DEBUG", "/nonexistent/sample.d", "profile" })
                start.ArgumentList.Add(arg);

            using (var process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                Assert.NotEqual(0, process.ExitCode);
                Assert.Contains("Bruker Folder Loader", error);
                Assert.Contains("/nonexistent/sample.d", error);
            }
        }
    }
}
