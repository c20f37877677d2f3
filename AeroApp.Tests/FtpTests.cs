/*
 * Tests the program's FTP features against a Python FTP server that a shared fixture starts on a
 * free loopback port, serving a temporary root folder. Before the tests of the class run, the
 * fixture writes the server's address into AppSettings.Default["FtpAddress"]. On disposal it
 * clears that setting, stops the server and deletes the folder. Each test instance empties the
 * server root and writes a "keep" config file into its working directory, so each test can check
 * that downloads, update checks and uploads leave that file as it was.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using aeroData.DataModel;
using aeroInfo;
using aeroInterConn;
using Xunit;

namespace AeroApp.Tests
{
    // The FTP stand-in (stubs/ftpserver.py) on 127.0.0.1, with the program's FtpAddress setting pointing at it
    public class FtpServerFixture : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name gives each fixture its own server root, so no two runs share
        /// files.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "AeroAppFtp_" + Guid.NewGuid().ToString("N"));
        public readonly string Address;
        private readonly Process server;

        public FtpServerFixture()
        {
            Directory.CreateDirectory(Root);
            // Binding to port 0 lets the operating system pick a free port. The listener is
            // stopped at once so the Python server can bind that port itself.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ftpserver.py");
            // The script is expected beside the test assembly; it gets the quoted script path, the
            // quoted root folder and the port as arguments.
            server = Process.Start(new ProcessStartInfo("/usr/bin/python3", "\"" + script + "\" \"" + Root + "\" " + port) { UseShellExecute = false });
            // Waits for the server to accept connections, trying up to 100 times with 100 ms
            // pauses (about 10 seconds); the first successful connect ends the loop.
            for (int i = 0; i < 100; i++)
            {
                try { new TcpClient("127.0.0.1", port).Close(); break; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            Address = "ftp://127.0.0.1:" + port + "/";
            // The trailing slash lets tests build file links by appending a name, as in
            // ftp.Address + "scenery.png".
            AppSettings.Default["FtpAddress"] = Address;
        }

        public void Dispose()
        {
            // Clears the setting before the server goes away, so later code doesn't reach a
            // stopped address.
            AppSettings.Default["FtpAddress"] = "";
            server.Kill();
            server.WaitForExit();
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// The fixture is created once for all tests of this class, while a new instance of this class,
    /// with its own working directory, runs each test.
    /// </summary>
    public class FtpTests : WorkDirTest, IClassFixture<FtpServerFixture>
    {
        private readonly FtpServerFixture ftp;

        public FtpTests(FtpServerFixture fixture)
        {
            ftp = fixture;
            // The server root outlives single tests, so its top-level files are deleted here to
            // keep one test's files from another.
            foreach (string file in Directory.GetFiles(ftp.Root)) File.Delete(file);
            // Marker file whose content the tests compare afterwards.
            File.WriteAllText(Path.Combine(WorkDir, "AeroApp.exe.config"), "keep");
        }

        [Fact]
        public void UpdateProdInfosDownloadsTextsAndImage()
        {
            string imageLink = ftp.Address + "scenery.png";
            byte[] image = { 137, 80, 78, 71, 1, 2, 3 };
            File.WriteAllBytes(Path.Combine(ftp.Root, "scenery.png"), image);
            // Tab-separated rows: two for AeroTestProduct in de-DE and en-EN and one for another
            // product. The test expects only the de-DE text of its own product to become the
            // element text, since the current language is de-DE.
            File.WriteAllText(Path.Combine(ftp.Root, "Sceneries.Product Information"),
                "ELEMENT-ARTICLE-NUMBER\tDOWNLOAD-NAME\tELEMENT-NAME\tIMAGE-LINK-2\n" +
                "AeroTestProduct\tEine Testszenerie\t" + imageLink + "\tde-DE\n" +
                "AeroTestProduct\tA test scenery\t" + imageLink + "\ten-EN\n" +
                "AeroOtherProduct\tAndere Szenerie\t" + imageLink + "\tde-DE\n");
            ShopModel model = NewModel();
            ShopProduct product = model.AddProduct("AeroTestProduct", "DFScenery", "");
            // The connection monitor is stopped by WorkDirTest, so the flag is set by hand for the
            // download to happen.
            InternetConnectionProvider.Instance.InternetConnection = true;

            ProdInfo prodInfo = new ProdInfo();
            prodInfo.Init(model);
            prodInfo.UpdateProdInfos();

            string infoDir = Path.Combine(WorkDir, "Product Information", "DFScenery", "AeroTestProduct");
            // Texts are stored as "language<TAB>text" lines under Product
            // Information/<category>/<product>.
            Assert.Contains("de-DE\tEine Testszenerie", File.ReadAllText(Path.Combine(infoDir, "Language&Texts.dat")));
            Assert.Equal("Eine Testszenerie", product.ElementInfoText);
            Assert.Equal(image, File.ReadAllBytes(Path.Combine(infoDir, "Image.png")));
            // The image path may carry backslashes, so they are turned into slashes before both
            // paths are compared.
            Assert.Equal(Path.GetFullPath(Path.Combine(infoDir, "Image.png")), Path.GetFullPath(product.ElementImagePath.Replace('\\', '/')));
            Assert.Equal("keep", File.ReadAllText("AeroApp.exe.config"));
        }

        [Fact]
        public void ProgramUpdateFindsDownloadsAndOffersTheNewerVersion()
        {
            // With only this installer on the server, the check is expected to leave NewVersion
            // empty.
            File.WriteAllText(Path.Combine(ftp.Root, "AeroApp_Setup_0900.exe"), "old");
            ShopModel model = new ShopModel();
            UpdateLauncher launcher = new UpdateLauncher();
            Assert.True(launcher.Init(model));

            launcher.CheckForUpdates();
            Assert.Equal("", launcher.NewVersion);

            File.WriteAllText(Path.Combine(ftp.Root, "AeroApp_Setup_2000.exe"), "new");
            launcher.CheckForUpdates();
            Assert.Equal("2000", launcher.NewVersion);
            Assert.Equal("2.0.0.0", launcher.NewDotVersion);
            launcher.DownloadNewVersion();
            Assert.Equal("new", File.ReadAllText(launcher.NewVersionFileName));

            // A second launcher acts as the next program start: it should find the downloaded
            // installer locally, and DeleteNewVersionDir then removes it.
            UpdateLauncher nextStart = new UpdateLauncher();
            nextStart.Init(model);
            Assert.True(nextStart.CheckLocalVersionUpdate());
            Assert.EndsWith("AeroApp_Setup_2000.exe", nextStart.NewVersionFileName);
            nextStart.DeleteNewVersionDir();
            Assert.Equal("keep", File.ReadAllText("AeroApp.exe.config"));
        }

        [Fact]
        public void UploadAllFTPFilesPutsTheUploadFolderOnTheServer()
        {
            Directory.CreateDirectory(Path.Combine(WorkDir, "FTPUpload"));
            File.WriteAllText(Path.Combine(WorkDir, "FTPUpload", "report.txt"), "report");

            // Sends the files of the FTPUpload folder in the working directory to the server root.
            new FTPTransfer().UploadAllFTPFiles();

            Assert.Equal("report", File.ReadAllText(Path.Combine(ftp.Root, "report.txt")));
        }
    }
}
