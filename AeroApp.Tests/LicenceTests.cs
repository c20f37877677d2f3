/*
 * Tests activation, data update and scenery-file encryption against the local-machine registry and
 * a scenery folder in the working directory. The constructor records the topmost registry key
 * along ProductsKeyPath\ProductName that doesn't exist yet. It then creates the product key with
 * FilesDestPath pointing at the folder and writes a known byte pattern to AIRPORT.BGL. Dispose
 * deletes the recorded key tree, so the registry ends as it began. The tests compare the file
 * bytes to tell whether anything changed them.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using aeroData;
using aeroData.DataModel;
using Microsoft.Win32;
using Xunit;

namespace AeroApp.Tests
{
    public class LicenceTests : WorkDirTest
    {
        private const string ProductsKeyPath = @"SOFTWARE\WoW6432Node\Airport_Files\aes_project";
        private const string ProductName = "aerotestproduct"; // Mono's registry lists key names in lower case
        private static readonly byte[] SceneryBytes = { 1, 2, 3, 4, 5, 6, 7, 8 };
        private readonly string firstNewKeyPath;
        private readonly string productDir;
        private readonly string sceneryFile;

        public LicenceTests()
        {
            // the topmost key that the test makes, to delete it at the end
            string path = "";
            // Walks each prefix of the full key path, and the first one OpenSubKey can't find is
            // the first key CreateSubKey will make. For example, if SOFTWARE exists but
            // SOFTWARE\WoW6432Node doesn't, the latter is recorded.
            foreach (string part in (ProductsKeyPath + @"\" + ProductName).Split('\\'))
            {
                path = (path == "") ? part : path + @"\" + part;
                if (firstNewKeyPath == null && Registry.LocalMachine.OpenSubKey(path) == null)
                    firstNewKeyPath = path;
            }
            productDir = Path.Combine(WorkDir, "Scenery");
            Directory.CreateDirectory(productDir);
            sceneryFile = Path.Combine(productDir, "AIRPORT.BGL");
            File.WriteAllBytes(sceneryFile, SceneryBytes);
            Registry.LocalMachine.CreateSubKey(ProductsKeyPath + @"\" + ProductName).SetValue("FilesDestPath", productDir);
        }

        public override void Dispose()
        {
            // If every key already existed, firstNewKeyPath stays null and only the product key is
            // removed.
            Registry.LocalMachine.DeleteSubKeyTree(firstNewKeyPath ?? ProductsKeyPath + @"\" + ProductName);
            base.Dispose();
        }

        /// <summary>
        /// Adds the product under DFScenery, points it at the scenery folder, and runs
        /// InitAeroStyle, which writes AeroClient.blob as the first test checks. It then selects
        /// the product so the model's Selected* methods act on it.
        /// </summary>
        private ShopProduct SelectProduct(ShopModel model)
        {
            ShopProduct product = model.AddProduct(ProductName, "DFScenery", "");
            product.ProductPath = productDir;
            model.InitAeroStyle();
            model.SelectedElement = product;
            return product;
        }

        private static object RegisteredKey()
        {
            // Returns null while the ActivationKey value hasn't been written.
            return Registry.LocalMachine.OpenSubKey(ProductsKeyPath + @"\" + ProductName).GetValue("ActivationKey");
        }

        [Fact]
        public void ActivationWritesTheKeyAndTheRefusedCheckEndsInError()
        {
            ShopModel model = NewModel();
            ShopProduct product = SelectProduct(model);
            // The client blob holds 16 lowercase hexadecimal digits.
            Assert.Matches(new Regex("^[0-9a-f]{16}$"), File.ReadAllText("AeroClient.blob"));

            product.KeyNewActProd = "TEST-KEY-1234";
            // The key is written to the registry and to KeyRegActProd, but the check refuses it
            // here. The product therefore ends in PR_ERROR with red text and the invalid-key icon,
            // and its scenery file stays as it was.
            model.UpdateSelectedProductNewActivationKey();

            Assert.Equal("TEST-KEY-1234", RegisteredKey());
            Assert.Equal("TEST-KEY-1234", product.KeyRegActProd);
            Assert.Equal(PR_ACT_STATES.PR_ERROR, product.PrStatus);
            Assert.Equal(ShopProduct.sProtectStates[(int)PR_ACT_STATES.PR_ERROR], product.ProtectState);
            Assert.Equal("#FFB22222", product.ElementForeground);
            Assert.EndsWith("KeyIcon_Invalid_Key.png", product.ProtectStateIconPath);
            Assert.Equal(SceneryBytes, File.ReadAllBytes(sceneryFile));
        }

        [Fact]
        public void EmptyKeyWritesNothing()
        {
            ShopModel model = NewModel();
            ShopProduct product = SelectProduct(model);

            product.KeyNewActProd = "";
            // An empty key makes the update return false without writing an ActivationKey value.
            Assert.False(model.UpdateNewActivationKey(product));

            Assert.Null(RegisteredKey());
            Assert.Equal(PR_ACT_STATES.PR_ERROR, product.PrStatus);
        }

        [Fact]
        public void UpdateDataDecryptsNothingWhileTheCheckRefuses()
        {
            ShopModel model = NewModel();
            ShopProduct product = SelectProduct(model);
            product.KeyRegActProd = "TEST-KEY-1234";

            // While the check refuses the registered key, the update returns false, leaves the key
            // input disabled and decrypts nothing.
            model.UpdateSelectedProductNewData();

            Assert.False(model.UpdateNewData(product));
            Assert.False(product.IsActivationKeyEnabled);
            Assert.Equal(SceneryBytes, File.ReadAllBytes(sceneryFile));
        }

        [Fact]
        public void SignThreadEncryptsTheFolderFiles()
        {
            // StartEncryptFiles returns true for an existing folder and works in the background.
            // The loop therefore waits up to 50 times 100 ms for the first byte to change.
            Assert.True(new MAeroSignThread().StartEncryptFiles(productDir));
            for (int i = 0; i < 50 && File.ReadAllBytes(sceneryFile)[0] == SceneryBytes[0]; i++) Thread.Sleep(100);

            byte[] encrypted = File.ReadAllBytes(sceneryFile);
            // Encryption keeps the file length but changes its content.
            Assert.Equal(SceneryBytes.Length, encrypted.Length);
            Assert.NotEqual(SceneryBytes, encrypted);
            // A folder that doesn't exist makes StartEncryptFiles return false.
            Assert.False(new MAeroSignThread().StartEncryptFiles(Path.Combine(WorkDir, "Missing")));
        }
    }
}
