/*
 * Connects the model's products to a StyleChecker. Init must run before the other methods, which
 * use styleChecker. The class writes two blob files into the current directory: AeroClient.blob
 * with the local style, and AeroApps.blob with one "name<TAB>KeyBlobActProd" line for each product
 * in each category. CheckActivationKey tests a product's registered key against the local style,
 * and DeSignScenery decrypts the files in a product's folder.
 */
using System.IO;
using System.Text;
using AeroApp;
using aeroData.DataModel;
using aeroInterConn;

namespace aeroData
{
    public class MAeroStyle
    {
        private ShopModel shopModel;
        private StyleChecker styleChecker;
        private string clientBlobFileName = "AeroClient.blob";
        private string appsBlobFileName = "AeroApps.blob";

        public MAeroStyle(ShopModel model)
        {
            shopModel = model;
        }

        public void Init()
        {
            // The local style is created for the current working directory, so it depends on where
            // the program runs.
            styleChecker = new StyleChecker(shopModel);
            styleChecker.InitStyle();
            styleChecker.CreateLocalStyle(Directory.GetCurrentDirectory());
        }

        public void WriteAeroClientBlobFile()
        {
            File.WriteAllText(Directory.GetCurrentDirectory() + @"\" + clientBlobFileName, styleChecker.LocalStyle);
        }

        public bool CheckActivationKey(string productName, string articleNumber)
        {
            ShopProduct product = shopModel.TryFindElementByName(productName) as ShopProduct;
            // An unknown name, or an element that isn't a product, counts as not activated.
            if (product == null)
                return false;

            return styleChecker.CheckStyle(product.KeyRegActProd, styleChecker.LocalStyle);
        }

        public void WriteAeroAppsBlobFile()
        {
            StringBuilder blob = new StringBuilder();
            foreach (ShopElement category in shopModel.Elements)
            {
                foreach (ShopElement product in category.SubElements)
                {
                    // The cast expects every sub-element of a category to be a ShopProduct.
                    blob.Append(product.ElementName + "\t" + ((ShopProduct)product).KeyBlobActProd + "\n");
                }
            }
            File.WriteAllText(Directory.GetCurrentDirectory() + @"\" + appsBlobFileName, blob.ToString());
        }

        public void DeSignScenery(ShopProduct product)
        {
            DirectorySigner signer = new DirectorySigner();
            signer.DecryptDirFiles(product.ProductPath);
        }

        //! Stops what the model left running; call it when exiting window.
        public void CloseWindow()
        {
            InternetConnectionProvider.Instance.Close();
        }
    }
}
