/*
 * Entry point for the loader process. It starts unhandled-exception reporting first. It then
 * either reads a file directly to the console for debugging, or passes the first argument to
 * Server.Start with a new FolderReaderService. With no arguments it does neither.
 */
namespace BrukerServiceCommon
{
    using System;
    using System.IO;
    using System.Linq;
    using Nonlinear.CustomerService.Reporting;
    using Nonlinear.RawDataReader.Interfaces;
    using WcfRawDataReaderService;

    public static class ServiceRunner
    {
        private static UnhandledExceptionReporter exceptionReporter;

        public static void Run(string[] args, bool legacy)
        {
            exceptionReporter = new UnhandledExceptionReporter("Bruker Folder Loader");
            exceptionReporter.Start();
            var lastPercentComplete = 0;

            // Needs DEBUG plus two more arguments; DEBUG with fewer arguments falls through to the
            // service branch, with DEBUG as the first argument.
            if (args.Length > 2 && args[0] == "DEBUG")
            {
                var testFile = args[1];

                // Any third argument containing "profile", in any case, selects Profiled;
                // everything else selects Centroided.
                var profiledOrCentroided = args[2].ToLowerInvariant().Contains("profile") ? ProfiledOrCentroided.Profiled : ProfiledOrCentroided.Centroided;

                var reader = new BrukerFolderReader(new FileInfo(testFile), new NoMzCalibration(), profiledOrCentroided);
                while (reader.MoveNext())
                {
                    Console.WriteLine("----------------------------");

                    WriteValue("Scannumber", reader.Current.RemoteScanDescription.ScanNumber);
                    WriteValue("rt", reader.Current.RemoteScanDescription.RetentionTime.TotalMinutes);
                    WriteValue("IonizationPolarity", (int)reader.Current.RemoteScanDescription.IonizationPolarity);
                    WriteValue("IndicatedDataType", (int)reader.Current.RemoteScanDescription.IndicatedDataType);
                    // Legacy mode prints the point count of the single array; otherwise it prints
                    // the number of arrays, which EdalReader always sets to one.
                    var masses = legacy ? reader.Current.Masses[0].Length : reader.Current.Masses.Length;
                    var intensities = legacy ? reader.Current.Intensities[0].Length : reader.Current.Intensities.Length;
                    WriteValue("Masses.Length", masses);
                    WriteValue("Intensities.Length", intensities);
                    WriteValue("PrecursorMz", reader.Current.RemoteScanDescription.PrecursorMz);
                    var percentComplete = reader.Current.RemoteScanDescription.PercentComplete;
                    // Progress prints only when the rounded percentage rises.
                    if (percentComplete > lastPercentComplete)
                    {
                        lastPercentComplete = percentComplete;
                        Console.WriteLine("{0:D}% complete", lastPercentComplete);
                    }
                }
                return;
            }

            if (args.Length > 0)
            {
                Server.Start(args[0], new FolderReaderService());
            }
        }

        static void WriteValue(string name, double value)
        {
            // Takes a double, so integer and enum values print as numbers.
            Console.WriteLine("{0} edal:{1}", name, value);
        }
    }
}
