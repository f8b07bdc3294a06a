/*
 * Runs the update service against a local TalbeRia.UpdateServer serving a temporary folder laid
 * out as channel/uploads. Each test checks what a check finds, what it downloads, what it stores
 * in the registry and what a new service shows for the same channel. UpdateRunner drives the
 * service inside a separate application domain whose configuration file points UpdateAddress at
 * the server, and only string arrays and the serializable UpdateResult come back. The runner
 * persists under a fixed registry key that CheckAndDownload deletes when done; the
 * unreadable-value test uses a random key.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using Microsoft.Win32;
using Prism.Events;
using Prism.Logging;
using TalbeRia.App.ApplicationModule;
using TalbeRia.App.ApplicationModule.ViewModels;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Persistance;
using TalbeRia.Infrastructure.Updates;
using Unity;
using Unity.Resolution;
using Xunit;

namespace TalbeRia.Tests.Infrastructure
{
    public class UpdateTests
    {
        /// <summary>
        /// Three products with four updates: SomethingElse is not among the products the service is
        /// given, so its update is never found, and Missing-1.3.0.msi has no file on the server.
        /// </summary>
        private const string Manifest = @"<updates>
  <product displayName='TalbeRia'><update version='2.1.0' type='Major' filename='TalbeRia-2.1.0.msi' /></product>
  <product displayName='TalbeRiaLibrary'><update version='1.2.0' type='Minor' filename='Library-1.2.0.msi' /><update version='1.3.0' type='Minor' filename='Missing-1.3.0.msi' /></product>
  <product displayName='SomethingElse'><update version='9.0.0' type='Major' filename='Else.msi' /></product>
</updates>";

        /// <summary>
        /// Makes the update service in an application domain whose configuration file holds the
        /// UpdateAddress setting, as the program's own configuration file would. Mono cannot
        /// unload a domain whose thread pool still holds web connections, so the domain stays
        /// until the end of the run.
        /// </summary>
        private static UpdateRunner CreateRunner(Uri address, string folder)
        {
            var config = Path.Combine(folder, "updates.config");
            // The setting's value is the server address as the Uri writes itself, inside the
            // appSettings section that the new domain reads as its configuration.
            File.WriteAllText(config, $"<configuration><appSettings><add key='UpdateAddress' value='{address}' /></appSettings></configuration>");
            var domain = AppDomain.CreateDomain("updates", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            // UpdateRunner derives from MarshalByRefObject, so the caller gets a proxy and every
            // call runs in the new domain with that configuration.
            return (UpdateRunner)domain.CreateInstanceAndUnwrap(typeof(UpdateRunner).Assembly.FullName, typeof(UpdateRunner).FullName);
        }

        [Fact]
        public void UpdatesAreCheckedAndDownloadedFromTheServerTheSettingPointsAt()
        {
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            // Only the stable channel gets an uploads folder, which is why the daily check below
            // finds nothing.
            var uploads = Directory.CreateDirectory(Path.Combine(root.FullName, "stable", "uploads")).FullName;
            File.WriteAllText(Path.Combine(uploads, "update_01.s10su"), Manifest);
            File.WriteAllText(Path.Combine(uploads, "TalbeRia-2.1.0.msi"), "program");
            File.WriteAllText(Path.Combine(uploads, "Library-1.2.0.msi"), "library");
            try
            {
                using (var server = new TalbeRia.UpdateServer.UpdateServer(root.FullName))
                {
                    var runner = CreateRunner(server.Address, root.FullName);
                    var result = runner.CheckAndDownload("stable");
                    // The found list is sorted "product version" strings; the library's 1.3.0
                    // update is found even though its file is absent.
                    Assert.Equal(new[] { "TalbeRia 2.1.0", "TalbeRiaLibrary 1.2.0", "TalbeRiaLibrary 1.3.0" }, result.Found);
                    // The file the server does not have is not downloaded.
                    Assert.Equal(new[] { "program", "library" }, result.Downloaded);
                    // Stored counts the updates persisted for the channel, and Reloaded counts the
                    // updates a fresh service for that channel shows; here both equal the two
                    // downloaded.
                    Assert.Equal(2, result.Stored);
                    Assert.Equal(2, result.Reloaded);

                    // A channel the server does not serve has no updates.
                    Assert.Empty(runner.CheckAndDownload("daily").Found);
                }
            }
            finally
            {
                root.Delete(true);
            }
        }

        [Fact]
        public void TheUpdatesTabsDailyToggleChecksTheServersDailyChannel()
        {
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            // Only the daily channel gets the manifest, so anything found can come only from the
            // daily check the toggle starts.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(root.FullName, "daily", "uploads")).FullName, "update_01.s10su"), Manifest);
            try
            {
                using (var server = new TalbeRia.UpdateServer.UpdateServer(root.FullName))
                    Assert.Equal(new[] { "TalbeRia 2.1.0", "TalbeRiaLibrary 1.2.0", "TalbeRiaLibrary 1.3.0" }, CreateRunner(server.Address, root.FullName).ToggleDaily());
            }
            finally
            {
                root.Delete(true);
            }
        }

        [Fact]
        public void StoredUpdatesThatCannotBeReadCountAsNoneAndStoringOneNamesTheirChannel()
        {
            // As a value written for another version of the Update type would be.
            var key = "TalbeRia.Tests.Updates." + Guid.NewGuid().ToString("N");
            var persist = new RegistryPersist<Update>(key);
            try
            {
                // OpenSubKey returns null for a missing key, so this line relies on the key
                // existing once persist is built; the three bytes are then read back as no
                // updates.
                Registry.CurrentUser.OpenSubKey(key, true).SetValue("stable", new byte[] { 1, 2, 3 }, RegistryValueKind.Binary);

                // UpdateService.SwitchChannel, which its constructor calls, takes null as none.
                Assert.Null(persist.GetItems("stable"));
                // Storing under the same channel fails, and the exception's message names the
                // channel in single quotes.
                Assert.Contains("'stable'", Assert.Throws<SerializationException>(() => persist.InsertItem("stable", null)).Message);
            }
            finally
            {
                // With throwOnMissingSubKey false, cleanup does not throw if the key is already
                // gone.
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
        }

        /// <summary>
        /// Serializable, so the result returned from the runner's domain reaches the test as a copy
        /// of its public fields.
        /// </summary>
        [Serializable]
        public class UpdateResult
        {
            public string[] Found;
            public string[] Downloaded;
            public int Stored;
            public int Reloaded;
        }

        public class UpdateRunner : MarshalByRefObject
        {
            private const string PersistKey = "TalbeRia.Tests.Updates";

            /// <summary>
            /// Unity builds UpdateService with the channel and products overridden by constructor
            /// parameter name, and takes its other dependencies from the container.
            /// </summary>
            private static UpdateService CreateService(IUnityContainer container, string channelName)
            {
                // As InfrastructureModule makes it, for products of which nothing is installed.
                var products = new[] { new Product("TalbeRia", null, true), new Product("TalbeRiaLibrary", null) };
                return container.Resolve<UpdateService>(
                    new ParameterOverride("channel", UpdateService.GetUpdateChannel(channelName)),
                    new ParameterOverride("products", products));
            }

            private static IUnityContainer CreateContainer()
            {
                // The service continues on the caller's synchronization context.
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
                var container = new UnityContainer();
                container.RegisterInstance<ILoggerFacade>(new TestLogger());
                container.RegisterInstance<IEventAggregator>(new EventAggregator());
                // Every container this runner makes persists under the same PersistKey, so a
                // service made later sees what an earlier one stored.
                container.RegisterInstance<IPersist<Update>>(new RegistryPersist<Update>(PersistKey));
                return container;
            }

            /// <summary>
            /// Switches the updates tab of the settings, in admin mode, to daily updates, as its
            /// button does, and tells what the check it starts finds.
            /// </summary>
            public string[] ToggleDaily()
            {
                // Nothing is downloaded, so nothing is stored under PersistKey.
                var container = CreateContainer();
                // The service starts on stable, so anything found must come from the switch; it
                // and the admin-mode context are registered before the tab is resolved.
                var service = CreateService(container, "stable");
                container.RegisterInstance<IUpdateService>(service);
                var admin = new ApplicationContext(container.Resolve<IEventAggregator>());
                admin.SetAdminMode(true);
                container.RegisterInstance(admin);
                var tab = container.Resolve<ConfigurationTab_UpdatesViewModel>();

                tab.ToggleDailyUpdates.Execute(ConfigurationTab_UpdatesViewModel.DailyChannelName);
                // SpinUntil gives up after 10 seconds without throwing, so a check that never ends
                // shows in the returned list rather than as a hang.
                SpinWait.SpinUntil(() => service.Status == UpdateServiceStatus.Idle, 10000);

                // A null AvailableUpdates counts as none; Version.ToString(3) gives
                // major.minor.build, for example 2.1.0.
                return (tab.AvailableUpdates ?? new Update[0]).Select(u => u.Product + " " + u.Version.ToString(3)).OrderBy(s => s).ToArray();
            }

            public UpdateResult CheckAndDownload(string channelName)
            {
                var container = CreateContainer();
                try
                {
                    var service = CreateService(container, channelName);

                    // .Result blocks until the check ends; a null result is taken as nothing
                    // found.
                    var found = service.CheckForUpdates().Result ?? new Update[0];
                    // When nothing is found, the same empty array stands for the downloads and
                    // DownloadUpdates is not called.
                    var downloaded = found.Length == 0 ? found : service.DownloadUpdates(found).Result;
                    var result = new UpdateResult
                    {
                        Found = found.Select(u => u.Product + " " + u.Version.ToString(3)).OrderBy(s => s).ToArray(),
                        Downloaded = downloaded.Select(u => File.ReadAllText(u.DownloadedFile)).ToArray(),
                        Stored = container.Resolve<IPersist<Update>>().GetItems(channelName).Count,
                        // Switching to the channel again brings back its downloaded updates.
                        Reloaded = CreateService(container, channelName).AvailableUpdates?.Length ?? 0
                    };
                    foreach (var update in downloaded)
                        File.Delete(update.DownloadedFile);

                    return result;
                }
                finally
                {
                    // Removing the key makes every call start with nothing stored, whichever
                    // channel it checked.
                    Registry.CurrentUser.DeleteSubKeyTree(PersistKey, false);
                }
            }
        }
    }
}
