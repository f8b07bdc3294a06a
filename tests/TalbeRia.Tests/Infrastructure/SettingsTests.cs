/*
 * Drives AppSettingsService through a Unity container set up as the application sets it up. The
 * tests check that settings written by one service instance are read back by another, and that a
 * real change is published through ApplicationSettingsUpdatedEvent while an equal one is not. They
 * also check that the saved-labels folder follows the setting, and that missing keys or an
 * unreadable file fall back to defaults. Every test runs inside a SettingsFileScope, and the
 * shared xUnit collection keeps these tests from running in parallel with others in it.
 */
using System.IO;
using Prism.Events;
using TalbeRia.Controls.Diagrams;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Events;
using TalbeRia.Infrastructure.Model;
using Unity;
using Xunit;

namespace TalbeRia.Tests.Infrastructure
{
    [Collection("Settings file")]
    public class SettingsTests
    {
        /// <summary>
        /// The service type is registered without a lifetime manager, and each call builds a new
        /// container, so a second call shares no service instance with the first.
        /// </summary>
        private static IAppSettingsService CreateService(IEventAggregator events)
        {
            // As InfrastructureModule registers it.
            var container = new UnityContainer();
            container.RegisterInstance<Prism.Logging.ILoggerFacade>(new TestLogger());
            container.RegisterInstance(events);
            container.RegisterType<IAppSettingsService, AppSettingsService>();
            return container.Resolve<IAppSettingsService>();
        }

        [Fact]
        public void SettingsAreSavedAndReadBackAndTheChangeIsPublished()
        {
            using (new SettingsFileScope())
            {
                var events = new EventAggregator();
                IApplicationSettings published = null;
                events.GetEvent<ApplicationSettingsUpdatedEvent>().Subscribe(s => published = s);
                var service = CreateService(events);
                // With no settings file yet, the service hands out the shared Default instance
                // itself, not a copy.
                Assert.Same(ApplicationSettings.Default, service.GetSettings());

                var changed = new ApplicationSettings.ApplicationSettingsBuilder().CopyFrom(service.GetSettings())
                    .SetSelectedPrinter("Label Printer").SetDisplayUnit(Unit.Centimeters).SetShowWelcomeScreen(true).SetUpdateChecker("OnLaunchUpdateChecker").Build();
                service.UpdateSettings(changed);

                Assert.Same(changed, published);
                // This service comes from a new container with its own aggregator, so the equality
                // below shows the values came back from outside the first service instance.
                var read = CreateService(new EventAggregator()).GetSettings();
                Assert.Equal(changed, read);
                Assert.Equal("Label Printer", read.SelectedPrinter);
                Assert.Equal(Unit.Centimeters, read.DisplayUnit);

                // Equal settings are neither written nor published again.
                published = null;
                // A separate instance equal to changed, so value equality, not reference identity,
                // decides whether anything is written or published.
                service.UpdateSettings(new ApplicationSettings.ApplicationSettingsBuilder().CopyFrom(changed).Build());
                Assert.Null(published);
            }
        }

        [Fact]
        public void AFirstStartShowsTheWelcomeScreenAndTheOversetIndicators()
        {
            using (new SettingsFileScope())
            {
                // No settings file yet: Bootstrapper.OpenStartView reads ShowWelcomeScreen.
                var settings = CreateService(new EventAggregator()).GetSettings();
                Assert.True(settings.ShowWelcomeScreen);
                Assert.True(settings.OversetIndicatorsEnabled);
            }
        }

        [Fact]
        public void TheSavedLabelsFolderFollowsTheSettings()
        {
            using (new SettingsFileScope())
            {
                var events = new EventAggregator();
                var container = new UnityContainer();
                container.RegisterInstance<Prism.Logging.ILoggerFacade>(new TestLogger());
                container.RegisterInstance<IEventAggregator>(events);
                // Both types are singletons here, so the service resolved below is the one
                // instance the container holds, the same one any dependent resolved earlier
                // received.
                container.RegisterType<IAppSettingsService, AppSettingsService>(new Unity.Lifetime.ContainerControlledLifetimeManager());
                container.RegisterType<ApplicationDirectories>(new Unity.Lifetime.ContainerControlledLifetimeManager());
                var directories = container.Resolve<ApplicationDirectories>();
                Assert.Equal(ApplicationDirectories.DefaultSavedLabels, directories.SavedLabels);

                string changedTo = null;
                // The handler records the path passed with the event, so the notification is
                // checked as well as the property.
                directories.SavedLabelsChanged += path => changedTo = path;
                var service = container.Resolve<IAppSettingsService>();
                var elsewhere = Path.Combine(Path.GetTempPath(), "Labels elsewhere");
                service.UpdateSettings(new ApplicationSettings.ApplicationSettingsBuilder().CopyFrom(service.GetSettings()).SetSavedLabelsLocation(elsewhere).Build());

                Assert.Equal(elsewhere, directories.SavedLabels);
                Assert.Equal(elsewhere, changedTo);
            }
        }

        [Fact]
        public void MissingKeysGetTheirDefaultsAndAnUnreadableFileGivesTheDefaultSettings()
        {
            using (var file = new SettingsFileScope())
            {
                // The settings folder is made first, because it may not exist yet inside the
                // scope.
                Directory.CreateDirectory(Path.GetDirectoryName(file.Path));
                // Only one key is present; the asserts below show the others take their defaults:
                // Imperial units, the stable channel, the welcome screen on and a shift-key step
                // of 12.
                File.WriteAllText(file.Path, "{ \"selectedPrinter\": \"Label Printer\" }");
                var old = CreateService(new EventAggregator()).GetSettings();
                Assert.Equal("Label Printer", old.SelectedPrinter);
                Assert.Equal(Unit.Imperial, old.DisplayUnit);
                Assert.Equal("stable", old.UpdateChannel);
                Assert.True(old.ShowWelcomeScreen);
                Assert.Equal(12f, old.ShiftKeyMovementIncrement);

                // Malformed JSON raises nothing to the caller: a newly built service falls back to
                // the shared Default instance.
                File.WriteAllText(file.Path, "{ not json");
                Assert.Same(ApplicationSettings.Default, CreateService(new EventAggregator()).GetSettings());
            }
        }
    }
}
