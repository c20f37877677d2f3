/*
 * Tests parts of the model that need no network or registry. These are the work-thread manager's
 * progress and break handling, and the product states derived from the registered key, the
 * simulator path, the uninstall command and the files in the product folder. They also cover
 * starting an uninstaller, reading local product information, matching version updates to article
 * numbers, and the Home element following the connection flag. All files are written into the
 * per-test working directory from WorkDirTest.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using aeroData.DataModel;
using aeroInfo;
using aeroInterConn;
using aeroManager;
using Xunit;

namespace AeroApp.Tests
{
    public class ModelTests : WorkDirTest
    {
        [Fact]
        public void WorkThreadManagerReportsProgressUntilWorkEnds()
        {
            MWorkThreadManager manager = new MWorkThreadManager();
            // The request delegate is what the work function calls with a message and its numbers.
            // The handler given to AddUpdateMessage receives the message and the current value.
            DRequestMessage request = manager.GetRequestMessage();
            List<KeyValuePair<string, int>> updates = new List<KeyValuePair<string, int>>();
            manager.SetThreadFunc(() =>
            {
                // For this message the assertions expect a value above 1 and at most 10 to be
                // reported during the 700 ms pause. For the second message they expect one of at
                // least 70.
                request("DLoadingHomePage", 1, 1, 10);
                Thread.Sleep(700);
                request("DLoadingProducts", 70, 1, 98);
                Thread.Sleep(300);
            });
            // Updates arrive from another thread, so the list is locked.
            manager.AddUpdateMessage((message, value) => { lock (updates) updates.Add(new KeyValuePair<string, int>(message, value)); });

            // Go returns only after the work function has ended or been broken off, so the
            // assertions see every update.
            manager.Go();

            Assert.False(manager.IsBreak);
            Assert.Contains(updates, u => u.Key == "DLoadingHomePage" && u.Value > 1 && u.Value <= 10);
            Assert.Contains(updates, u => u.Key == "DLoadingProducts" && u.Value >= 70);
        }

        [Fact]
        public void WorkThreadManagerStopsWhenBreakAnswersTrue()
        {
            MWorkThreadManager manager = new MWorkThreadManager();
            manager.SetThreadFunc(() => Thread.Sleep(10000));
            // A break handler answering true makes Go return early with IsBreak set, long before
            // the 10 second sleep would end; the test allows at most 5 seconds.
            manager.AddBreakThreadMessage(isEnd => true);
            Stopwatch watch = Stopwatch.StartNew();

            manager.Go();

            Assert.True(manager.IsBreak);
            Assert.True(watch.ElapsedMilliseconds < 5000);
        }

        [Fact]
        public void RegisteredKeyGivesProductItsState()
        {
            ShopProduct product = new ShopProduct("AeroTestProduct");

            // An empty registered key means not activated, with green text and the activation
            // icon.
            product.KeyRegActProd = "";
            Assert.Equal(PR_ACT_STATES.PR_NOT_ACTIVATED, product.PrStatus);
            Assert.Equal(ShopProduct.sProtectStates[1], product.ProtectState);
            Assert.Equal("#FF006400", product.ElementForeground);
            Assert.EndsWith("Key_Activation.png", product.ProtectStateIconPath);

            // A non-empty key that hasn't been checked means reactivation is needed, with red
            // text.
            product.KeyRegActProd = "KEY-1234";
            Assert.Equal(PR_ACT_STATES.PR_REQUIRES_REACTIVATION, product.PrStatus);
            Assert.Equal(ShopProduct.sProtectStates[2], product.ProtectState);
            Assert.Equal("#FFB22222", product.ElementForeground);
            Assert.EndsWith("Key_Activation.png", product.ProtectStateIconPath);

            // A NewDataState of "1" shows the error icon.
            product.NewDataState = "1";
            Assert.EndsWith("error.ico", product.NewDataStateIconPath);
            // A product with an empty category name isn't added, and null is returned.
            Assert.Null(NewModel().AddProduct("AeroNoPathProduct", "", ""));
        }

        [Fact]
        public void FSPathSetsFSTypeAndUninstallFileEnablesButton()
        {
            ShopProduct product = new ShopProduct("AeroTestProduct");
            // An FSX path and an FS9 path map to their types, and any other path maps to UNDEF.
            product.FSPath = @"C:\Games\FSX";
            Assert.Equal(PR_FS_TYPE.FSXVersion, product.FSType);
            product.FSPath = @"C:\Games\FS9";
            Assert.Equal(PR_FS_TYPE.FS9Version, product.FSType);
            product.FSPath = @"C:\Games\P3D";
            Assert.Equal(PR_FS_TYPE.UNDEF, product.FSType);

            product.ProductUninstallFile = "";
            Assert.False(product.IsUninstallBtnEnabled);
            // Any non-empty uninstall command enables the button.
            product.ProductUninstallFile = "\"C:\\unins000.exe\" /SILENT";
            Assert.True(product.IsUninstallBtnEnabled);
        }

        [Fact]
        public void ProductFindsItsManualsTrafficFileAndPrograms()
        {
            string productDir = Path.Combine(WorkDir, "Product");
            Directory.CreateDirectory(Path.Combine(productDir, "Anleitung"));
            File.WriteAllText(Path.Combine(productDir, "Manual.pdf"), "pdf");
            File.WriteAllText(Path.Combine(productDir, "Anleitung", "Handbuch.pdf"), "pdf");
            File.WriteAllText(Path.Combine(productDir, "Traffic.AES"), "aes");
            File.WriteAllText(Path.Combine(productDir, "Config.exe"), "exe");
            ShopProduct product = new ShopProduct("AeroTestProduct");
            product.ProductPath = productDir;

            // The search runs in ProductPath and its subfolders, as Handbuch.pdf in Anleitung is
            // found too. A folder that doesn't exist gives false flags, an empty traffic-file name
            // and an empty program list.
            product.FindAESTrafficFile();
            product.FindPDFFiles();
            product.FindEXEFiles();

            Assert.True(product.IsFindAESTrafficFile);
            Assert.EndsWith("Traffic.AES", product.AESTrafficFile);
            Assert.True(product.IsFindManualFile);
            Assert.Contains(product.PDFFiles, f => f.EndsWith("Manual.pdf") && File.Exists(f));
            Assert.Contains(product.PDFFiles, f => f.EndsWith("Handbuch.pdf") && File.Exists(f));
            Assert.Contains(product.EXEFiles, f => f.EndsWith("Config.exe") && File.Exists(f));

            ShopProduct empty = new ShopProduct("AeroEmptyProduct");
            empty.ProductPath = Path.Combine(WorkDir, "Missing");
            empty.FindAESTrafficFile();
            empty.FindPDFFiles();
            empty.FindEXEFiles();
            Assert.False(empty.IsFindAESTrafficFile);
            Assert.Equal("", empty.AESTrafficFile);
            Assert.False(empty.IsFindManualFile);
            Assert.Empty(empty.EXEFiles);
        }

        [Fact]
        public void UninstallStartsTheProgramWithItsArguments()
        {
            string trace = Path.Combine(WorkDir, "trace.txt");
            string script = Path.Combine(WorkDir, "unins000.sh");
            // The script writes the arguments it receives into trace.txt, which shows what
            // Uninstall passed on.
            File.WriteAllText(script, "#!/bin/sh\necho \"$@\" > \"" + trace + "\"\n");
            Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
            ShopProduct product = new ShopProduct("AeroTestProduct");

            // A quoted program path is split from its arguments, and the program is started with
            // /SILENT. The process runs on its own, so the test waits up to 5 seconds for the
            // trace.
            product.ProductUninstallFile = "\"" + script + "\" /SILENT";
            Assert.True(product.Uninstall());
            for (int i = 0; i < 50 && !File.Exists(trace); i++) Thread.Sleep(100);
            Assert.Equal("/SILENT", File.ReadAllText(trace).Trim());

            // A program file that doesn't exist makes Uninstall return false.
            product.ProductUninstallFile = "\"" + Path.Combine(WorkDir, "missing.sh") + "\" /SILENT";
            Assert.False(product.Uninstall());
            File.Delete(trace);
            // An unquoted path is split at the first space, leaving /VERYSILENT as the argument.
            product.ProductUninstallFile = script + " /VERYSILENT";
            Assert.True(product.Uninstall());
            for (int i = 0; i < 50 && !File.Exists(trace); i++) Thread.Sleep(100);
            Assert.Equal("/VERYSILENT", File.ReadAllText(trace).Trim());
        }

        [Fact]
        public void ProdInfoReadsLocalTextsAndImage()
        {
            ShopModel model = NewModel();
            ShopProduct product = model.AddProduct("AeroTestProduct", "DFScenery", "");
            string infoDir = Path.Combine(WorkDir, "Product Information", "DFScenery", "AeroTestProduct");
            Directory.CreateDirectory(infoDir);
            // Only local files are used: the text file and Image.jpg in the product's info folder,
            // from which the de-DE text is chosen.
            File.WriteAllText(Path.Combine(infoDir, "Language&Texts.dat"), "de-DE\tEine Testszenerie\nen-EN\tA test scenery\n");
            File.WriteAllText(Path.Combine(infoDir, "Image.jpg"), "jpg");

            ProdInfo prodInfo = new ProdInfo();
            Assert.True(prodInfo.Init(model));
            prodInfo.InitProdInfos();

            Assert.Equal("Eine Testszenerie", product.ElementInfoText);
            Assert.EndsWith("Image.jpg", product.ElementImagePath);
            Assert.True(File.Exists(product.ElementImagePath));
        }

        [Fact]
        public void NewerVersionMarksOnlyTheProductWithThatArticleNumber()
        {
            ShopModel model = NewModel();
            ShopProduct product = model.AddProduct("AeroTestProduct", "DFScenery", "");
            product.ArticleNumber = "1001";
            product.Version = "1.0";
            product.FSPath = @"C:\Games\FSX";
            ShopProduct other = model.AddProduct("AeroOtherProduct", "DMisc", "");
            other.ArticleNumber = "1002";
            other.Version = "1.0";

            // The string holds the article number, a dash and the new version. The call returns
            // how many products it updated, and only the product with 1001 gets NewVersion "2.0",
            // the found flag and the "+" marker.
            int found = model.FindArticleNumberAndSetNewVersion(new ProductVersionUpdate("1001-2.0(2026)"));

            Assert.Equal(1, found);
            Assert.Equal("2.0", product.NewVersion);
            Assert.True(product.IsFindNewVersion);
            Assert.Equal("+", product.ElementNewInfo);
            Assert.Equal("", other.NewVersion);
            Assert.False(other.IsFindNewVersion);
            Assert.Equal("", other.ElementNewInfo);
            // Version 0.9 is lower than the installed 1.0, so no product is updated.
            Assert.Equal(0, model.FindArticleNumberAndSetNewVersion(new ProductVersionUpdate("1001-0.9")));

            product.Version = "1.9";
            // The product's FSX path selects the FSX entry 1.10 over the FS09 entry. With Version
            // 1.9 an update is found, so 1.10 counts as newer than 1.9: each version part is
            // compared as a number, not as text.
            Assert.Equal(1, model.FindArticleNumberAndSetNewVersion(new ProductVersionUpdate("1001-Version-FS09-1.5,Version-FSX-1.10(2026)")));
            Assert.Equal("1.10", product.NewVersion);
        }

        [Fact]
        public void HomeFollowsTheInternetConnection()
        {
            ShopModel model = new ShopModel();

            // The Home element's info text and icon follow the flag, whose icon paths use
            // backslashes.
            InternetConnectionProvider.Instance.InternetConnection = true;
            Assert.True(model.HomeElement.InternetConnection);
            Assert.Equal("Internet: verbunden", model.HomeElement.InternetConnectionInfoText);
            Assert.EndsWith(@"resource\icon\onIcon.png", model.HomeElement.InternetConnectionItemPath);

            InternetConnectionProvider.Instance.InternetConnection = false;
            Assert.False(model.HomeElement.InternetConnection);
            Assert.Equal("Internet: nicht verbunden", model.HomeElement.InternetConnectionInfoText);
            Assert.EndsWith(@"resource\icon\offIcon.png", model.HomeElement.InternetConnectionItemPath);
        }
    }
}
