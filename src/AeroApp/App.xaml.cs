/*
 * Starts the application by showing Home at once and loading ShopModel on a background thread. The
 * model gets the work-thread manager's request delegate, so Init can report progress. The manager
 * passes each update to the window through the Dispatcher. When Go returns, the loading panel is
 * hidden and the model becomes Home's DataContext. On exit, CloseWindow stops what the model left
 * running.
 */
using System;
using System.Threading;
using System.Windows;
using aeroData.DataModel;
using aeroManager;

namespace AeroApp
{
    public partial class App : Application
    {
        private ShopModel model = new ShopModel();

        // Loads the model through MWorkThreadManager off the UI thread, shows its progress
        // and binds Home to the model when Init has ended.
        private void OnStartup(object sender, StartupEventArgs e)
        {
            Home home = new Home();
            home.Show();

            MWorkThreadManager manager = new MWorkThreadManager();
            model.RequestMessage = manager.GetRequestMessage();
            manager.SetThreadFunc(model.Init);
            manager.AddUpdateMessage((message, value) => Dispatcher.BeginInvoke(new Action(() =>
            {
                home.LoadingText.Text = message;
                home.LoadingBar.Value = value;
            })));

            // Go blocks until Init ends, so it runs on its own thread to keep the UI thread free.
            // The window is bound only afterwards, so its bindings never see a half-loaded model.
            Thread loader = new Thread(() =>
            {
                manager.Go();
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    home.LoadingPanel.Visibility = Visibility.Collapsed;
                    home.DataContext = model;
                }));
            });
            loader.Start();
        }

        private void OnExit(object sender, ExitEventArgs e)
        {
            model.CloseWindow();
        }
    }
}
