/*
 * Starts the WPF application in a fixed order: it sets the barcode licence values, shows a splash
 * screen, migrates stored files, lets the Prism bootstrapper build the container, shell and
 * modules, and applies the saved display language. The logger resolved from that container is kept
 * for the top-level error handler and stored in Application.Current.Properties under the key
 * "_logger".
 */
namespace TalbeRia.App
{
    using TalbeRia.Shared;
    using Unity;
    using Prism.Logging;
    using System;
    using System.Globalization;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;

    public partial class App : Application
    {
        private ILoggerFacade _logger;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            Neodynamic.WPF.BarcodeProfessional.LicenseOwner = "YOUR_LICENSE_OWNER";
            Neodynamic.WPF.BarcodeProfessional.LicenseKey = "YOUR_LICENSE_KEY";
            //
            // Splash screen
            //
            SplashScreen splash = new SplashScreen(Constants.SplashScreenImagePath);
            // Both flags are true, so the splash closes by itself once the application has loaded
            // and stays above other windows.
            splash.Show(true, true);

            // Performe any migration tasks:
            Migration.Run();

            Bootstrapper bootstrapper = new Bootstrapper();
            bootstrapper.Run();

            // set language
            bootstrapper.ApplyLanguage();

            // application global logger:
            this._logger = bootstrapper.Container.Resolve<ILoggerFacade>();
            Application.Current.Properties.Add(nameof(this._logger), this._logger);
        }

        private void TopLevelErrorHandler(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Relies on _logger, which OnStartup assigns only at its very end; Handled is left
            // unset, so WPF's default handling of the exception still follows.
            this._logger.Log("Top-level exception handler: " + e.Exception.ToString(), Category.Exception, Priority.High);
        }

        /// <summary>
        /// Sets CultureInfo that is being used by the application.
        /// </summary>
        /// <param name="culture">application culture</param>
        public void ApplyCulture(CultureInfo culture)
        {
            Thread.CurrentThread.CurrentUICulture = culture;
        }
    }
}
