/*
 * Tests FolderReaderService directly and through the line-based TCP protocol of Server. Each test
 * writes a temporary analysis folder with Analysis.Write and opens it with parameter bytes from
 * Analysis.Parameters, whose calibrants are 300 (charge 1) and 600 (charge 2). It then pulls scans
 * with MoveNext and CurrentScan, and checks their masses and precursors along with the conversion
 * details that the service hands over through TakeConversionDetails. Calibrant peaks are written
 * 0.01 and 0.02 above 300 and 600, so the expected corrected values can be traced by hand.
 */
namespace BrukerServiceCommon.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text.Json;
    using System.Threading;
    using System.Threading.Tasks;
    using WcfRawDataReaderService;
    using Xunit;

    public class FolderReaderServiceTests
    {
        [Fact]
        public async Task HostOpensAnalysisAndPullsCalibratedScansAfterAFailedOpen()
        {
            // One MS1 line spectrum at 6 s, with an empty profile field, whose calibrant peaks
            // read 300.01 and 600.02.
            var folder = Analysis.Write("6\t1\t+\t\t" + Analysis.Peaks(false, 300.01, 301.0134, 600.02, 600.52) + "\t");
            var parameters = Convert.ToBase64String(Analysis.Parameters(false, true));
            // Binding port 0 makes the system pick a free port, which is read back and released so
            // that Server.Start can bind it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // Server.Start serves exactly one client and returns when it disconnects, so the await
            // at the end finishes only after the using block closes the connection.
            var server = Task.Run(() => Server.Start(port.ToString(), new FolderReaderService()));

            using (var client = new TcpClient())
            {
                // The listener may not be up yet, so the connect is retried every 100 ms; the
                // filter lets the 51st failure escape instead of looping forever.
                for (var attempt = 0; !client.Connected; attempt++)
                    try
                    {
                        client.Connect(IPAddress.Loopback, port);
                    }
                    catch (SocketException) when (attempt < 50)
                    {
                        Thread.Sleep(100);
                    }

                var reader = new StreamReader(client.GetStream());
                var writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                // Each request is one line ending in "\n", matching the ReadLine loop in Server,
                // and each reply is one JSON line.
                Func<string, JsonElement> send = request =>
                {
                    writer.Write(request + "\n");
                    return JsonDocument.Parse(reader.ReadLine()).RootElement;
                };

                // folder/missing.d has no analysis.tsv, so Open throws and the message, which
                // names that path, comes back under "error". The next open on the same connection
                // must still work.
                Assert.Contains("analysis.tsv", send("open " + parameters + " " + folder + "/missing.d").GetProperty("error").GetString());
                var open = send("open " + parameters + " " + folder);
                Assert.False(open.GetProperty("requiresBackgroundProcessing").GetBoolean());
                // Calibration adds exactly one Information detail on open; the four-space "charge"
                // line is level 2 in the builder's indent of two spaces per level.
                var information = open.GetProperty("details").EnumerateArray().Single();
                Assert.Equal("Information", information.GetProperty("kind").GetString());
                Assert.Contains("m/z calibration", information.GetProperty("text").GetString());
                Assert.Contains("    charge: 2", information.GetProperty("text").GetString());
                var scan = send("next").GetProperty("scan");
                // An MS1 scan has no precursor, so PrecursorMz is NaN, which JsonOptions writes as
                // the string "NaN".
                Assert.Equal("NaN", scan.GetProperty("remoteScanDescription").GetProperty("precursorMz").GetString());
                Assert.Equal(300.0, scan.GetProperty("masses")[0][0].GetDouble(), 3);
                Assert.Equal(JsonValueKind.Null, send("next").GetProperty("scan").ValueKind);
                // The Information detail was taken with the open reply, so close brings no
                // details.
                Assert.Empty(send("close").GetProperty("details").EnumerateArray());
            }

            await server.WaitAsync(TimeSpan.FromSeconds(10));
        }

        [Fact]
        public void MissingVendorLibraryBecomesAnErrorWithDownloadLinkAndNoScans()
        {
            // A path naming the vendor's failure makes the missing-file exception look like it.
            var folder = Path.Combine(Path.GetTempPath(), "[pwiz::CLI::msdata::ReaderList::read] Unknown exception");
            var service = new FolderReaderService();

            // Open must not throw here: the failure becomes one Error detail carrying a download
            // link, and MoveNext then yields no scans.
            service.Open(folder, Analysis.Parameters(true, false));

            var error = service.TakeConversionDetails().Single();
            Assert.Equal("Error", error.Kind);
            Assert.Equal("Download CompassXtract", error.Link.Item2);
            Assert.False(service.MoveNext());
        }

        [Theory]
        [InlineData(true, Analysis.ProfileSkew)]
        [InlineData(false, 0)]
        public void CalibrationCorrectsMs1PeaksShiftsPrecursorsAndCarriesForward(bool profile, double peakSkew)
        {
            // The calibrants read 0.01 and 0.02 high, plus the skew of a profile peak's mean.
            var field = profile ? "\t\t{0}" : "\t{0}\t";
            var folder = Analysis.Write(
                "6\t1\t+\t" + String.Format(field, Analysis.Peaks(profile, 300.01, 301.0134, 600.02, 600.52)),
                "7\t2\t+\t450\t150:3\t",
                "8\t1\t+\t" + String.Format(field, Analysis.Peaks(profile, 300.05, 301.0534)));
            var service = new FolderReaderService();
            service.Open(folder, Analysis.Parameters(profile, true));

            Assert.True(service.MoveNext());
            // Masses are floats, hence the tolerance of 2e-4. With profile data every expected
            // value sits ProfileSkew lower.
            Assert.Contains(service.CurrentScan.Masses[0], mz => Math.Abs(mz - (300 - peakSkew)) < 2e-4);
            Assert.Contains(service.CurrentScan.Masses[0], mz => Math.Abs(mz - (600 - peakSkew)) < 2e-4);
            Assert.True(service.MoveNext());
            // The precursor 450 lies halfway between offsets 0.01 at 300 and 0.02 at 600, so it
            // moves down by 0.015 to 449.985.
            Assert.Equal(449.985 - peakSkew, service.CurrentScan.RemoteScanDescription.PrecursorMz, 2e-4);
            // Calibrant 2 is missing, so the correction of the first scan still applies.
            Assert.True(service.MoveNext());
            // 300.05 less the first scan's 0.01 gives 300.04.
            Assert.Contains(service.CurrentScan.Masses[0], mz => Math.Abs(mz - (300.04 - peakSkew)) < 2e-4);
        }

        [Theory]
        [InlineData("0", 1)]
        [InlineData("4", 0)]
        public void ProfileReadingWarnsAtTheEndWhenNoMs1ScanPastTheFirstHasIntensity(string lastIntensity, int warnings)
        {
            // Both MS1 profiles are all zero unless lastIntensity is nonzero. The MS2 scan has
            // intensity in its profile but is not counted among MS1 scans.
            var folder = Analysis.Write(
                "6\t1\t+\t\t100:5\t99.9:0 100:0",
                "7\t2\t+\t100\t\t50:0 60:3",
                "8\t1\t+\t\t\t99.9:0 100:" + lastIntensity);
            var service = new FolderReaderService();
            service.Open(folder, Analysis.Parameters(true, false));

            // All four calls run: three scans, then false, and the warning is expected only after
            // that end.
            Assert.Equal(3, Enumerable.Range(0, 4).Count(i => service.MoveNext()));

            var details = service.TakeConversionDetails();
            Assert.Equal(warnings, details.Count);
            Assert.All(details, warning => Assert.Equal("Warning", warning.Kind));
            Assert.All(details, warning => Assert.StartsWith("2 of 2 MS1 scans were empty", warning.Text));
        }
    }
}
