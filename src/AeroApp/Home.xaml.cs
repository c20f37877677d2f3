/*
 * Holds the main window's handlers, which all act through the ShopModel in DataContext. That model
 * is null until loading ends, so each handler checks for it first. Product actions run only when
 * the selected element is a ShopProduct. Tree selection sets Model.SelectedElement, and the
 * language buttons switch MultiLanguageProvider's language. Info, product-update and
 * program-update actions each create a helper, initialize it with the model and run it on the UI
 * thread.
 */
using System.Diagnostics;
using System.IO;
using System.Windows;
using aeroData.DataModel;
using aeroInfo;
using aeroLang;

namespace AeroApp
{
    public partial class Home : Window
    {
        public Home()
        {
            InitializeComponent();
        }

        private ShopModel Model
        {
            get { return DataContext as ShopModel; }
        }

        private bool IsProductSelected
        {
            get { return Model != null && Model.SelectedElement is ShopProduct; }
        }

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A null NewValue, as when the tree's items change, leaves the current selection as it
            // is.
            if (Model != null && e.NewValue != null)
                Model.SelectedElement = (ShopElement)e.NewValue;
        }

        private void SwitchLanguage(string langName)
        {
            MultiLanguageProvider.Instance.SetCurLangName(langName);
            // Refreshing the tree makes its items read their texts again in the new language.
            ElementsTree.Items.Refresh();
        }

        private void OnGerman(object sender, RoutedEventArgs e)
        {
            SwitchLanguage("de-DE");
        }

        private void OnEnglish(object sender, RoutedEventArgs e)
        {
            SwitchLanguage("en-EN");
        }

        private void OnActivate(object sender, RoutedEventArgs e)
        {
            if (IsProductSelected)
                Model.UpdateSelectedProductNewActivationKey();
        }

        private void OnUpdateData(object sender, RoutedEventArgs e)
        {
            if (IsProductSelected)
                Model.UpdateSelectedProductNewData();
        }

        private void OnUninstall(object sender, RoutedEventArgs e)
        {
            if (IsProductSelected)
                ((ShopProduct)Model.SelectedElement).Uninstall();
        }

        private void OnOpenFile(object sender, RoutedEventArgs e)
        {
            // The clicked element's Tag carries the file path, and nothing starts if it is empty
            // or the file is gone.
            string filePath = ((FrameworkElement)sender).Tag as string;
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                Process.Start(filePath);
        }

        private void OnUpdateInfo(object sender, RoutedEventArgs e)
        {
            if (Model == null) return;
            ProdInfo prodInfo = new ProdInfo();
            prodInfo.Init(Model);
            prodInfo.UpdateProdInfos();
        }

        private void OnCheckUpdates(object sender, RoutedEventArgs e)
        {
            if (Model == null) return;
            ProdUpdates prodUpdates = new ProdUpdates();
            prodUpdates.Init(Model);
            prodUpdates.CheckForProductUpdates();
        }

        private void OnProgramUpdate(object sender, RoutedEventArgs e)
        {
            if (Model == null) return;
            UpdateLauncher launcher = new UpdateLauncher();
            launcher.Init(Model);
            launcher.CheckForUpdates();
            // The download runs only when the check found a newer installer and left its version
            // in NewVersion.
            if (launcher.NewVersion != "")
                launcher.DownloadNewVersion();
        }
    }
}
