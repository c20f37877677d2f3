using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using aeroData.DataModel;
using aeroInterConn;
using aeroLang;
using Xunit;

// The model works on the process's working directory and singletons: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AeroApp.Tests
{
    // Runs each test in a new working directory. The connection monitor's thread is stopped
    // first (else the test host never exits), so the tests set the connection state themselves.
    public abstract class WorkDirTest : IDisposable
    {
        protected readonly string WorkDir;
        private readonly string oldDir = Directory.GetCurrentDirectory();

        static WorkDirTest()
        {
            InternetConnectionProvider.Instance.Close();
            Thread.Sleep(2000); // let a running check end
        }

        protected WorkDirTest()
        {
            WorkDir = Path.Combine(Path.GetTempPath(), "AeroApp.Test_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(WorkDir);
            Directory.SetCurrentDirectory(WorkDir);
        }

        // A model with the categories as InitKategorien makes them (its registry reader can't run under Mono)
        protected static ShopModel NewModel()
        {
            ShopModel model = new ShopModel();
            model.Elements = new ObservableCollection<ShopElement>();
            model.AddCategory("DFScenery");
            model.AddCategory("DCustom");
            model.AddCategory("DMisc");
            return model;
        }

        public virtual void Dispose()
        {
            InternetConnectionProvider.Instance.InternetConnection = false;
            MultiLanguageProvider.Instance.SetCurLangName("de-DE");
            Directory.SetCurrentDirectory(oldDir);
            Directory.Delete(WorkDir, true);
        }
    }
}
