using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Logging;
using Prism.Modularity;
using TalbeRia.App;
using TalbeRia.App.ApplicationModule;
using TalbeRia.App.ApplicationModule.ViewModels;
using TalbeRia.App.Model;
using TalbeRia.App.ViewModels;
using TalbeRia.Infrastructure;
using TalbeRia.Shared;
using TalbeRia.Tests.Infrastructure;
using Unity;
using Xunit;

namespace TalbeRia.Tests.App
{
    /// <summary>
    /// The bootstrapper's module catalogue, the settings dialog the shell opens and the wizards
    /// ApplicationModule registers. The shell, the modules' Initialize and the bootstrapper's Run
    /// make views, so they are followed below them.
    /// </summary>
    [Collection("Settings file")]
    public class AppStartTests
    {
        /// <summary>The bootstrapper, asked only for its module catalogue.</summary>
        private class CatalogueOnly : Bootstrapper
        {
            public IModuleCatalog Fill()
            {
                ModuleCatalog = new ModuleCatalog();
                ConfigureModuleCatalog();
                return ModuleCatalog;
            }
        }

        [Fact]
        public void TheCatalogueStartsInfrastructureAndLoadsEveryOtherModuleOnDemandAfterIt()
        {
            var modules = new CatalogueOnly().Fill().Modules.ToList();

            Assert.Equal(ModuleNames.InfrastructureModule, modules[0].ModuleName);
            Assert.Equal(new[] { ModuleNames.InfrastructureModule }, modules.Where(m => m.InitializationMode == InitializationMode.WhenAvailable).Select(m => m.ModuleName));
            Assert.Equal(new[] { ModuleNames.ApplicationModule, ModuleNames.EditModule, ModuleNames.GhsWizardModule, ModuleNames.PipeWizardModule, ModuleNames.AmmoniaWizardModule, ModuleNames.GenericLabelAssistantModule },
                modules.Skip(1).Select(m => m.ModuleName));
            foreach (var module in modules.Skip(1))
                Assert.Equal(new[] { ModuleNames.InfrastructureModule }, module.DependsOn);
            // Each names a module class the module manager can create.
            foreach (var module in modules)
                Assert.True(typeof(IModule).IsAssignableFrom(Type.GetType(module.ModuleType, true)), module.ModuleName);
        }

        [Fact]
        public void TheSettingsDialogOpenedFromTheStartViewStoresWhatItsTabsChangeAndAsksToRestartForANewLanguage()
        {
            using (new SettingsFileScope())
            {
                var container = AppTests.CreateContainer();
                var settings = container.Resolve<IAppSettingsService>();
                var events = container.Resolve<IEventAggregator>();
                var shell = new ShellViewModel(container.Resolve<ApplicationContext>(), settings, events, container.Resolve<IAppTracker>());
                bool showWelcome = !settings.GetSettings().ShowWelcomeScreen;
                string language = null;
                shell.ApplicationSettingsRequest.Raised += (sender, e) =>
                {
                    // The tabs of the dialog, as ApplicationConfigurationViewModel hands them the
                    // request and, on OK, collects their changes.
                    var request = (ApplicationSettingsInteractionRequest)e.Context;
                    var general = new ConfigurationTab_GeneralViewModel();
                    var about = new ConfigurationTab_AboutViewModel();
                    general.ConfigureFromRequest(request);
                    about.ConfigureFromRequest(request);
                    about.ShowWelcomeScreen = showWelcome;
                    general.ArrowKeyMovement = 3;
                    general.SelectedLanguage = general.AvailableLanguages.Single(l => l.Culture.Name == (language ?? "en"));
                    general.StoreUserChanges(request);
                    about.StoreUserChanges(request);
                    request.Confirmed = true;
                    e.Callback();
                };
                var restarts = new List<INotification>();
                // The restart itself (its callback) starts the program again through WPF's
                // Application; the prompt is where the test stops.
                shell.ApplicationRestartRequest.Raised += (sender, e) => restarts.Add(e.Context);

                // As the start view's settings button publishes it.
                events.GetEvent<ChangeApplicationSettingsRequest>().Publish(null);

                Assert.Equal(showWelcome, settings.GetSettings().ShowWelcomeScreen);
                Assert.Equal(3f, settings.GetSettings().ArrowKeyMovementIncrement);
                Assert.Null(settings.GetSettings().DisplayLanguage);
                Assert.Empty(restarts);

                language = "de";
                events.GetEvent<ChangeApplicationSettingsRequest>().Publish(null);

                Assert.Equal("de", settings.GetSettings().DisplayLanguage);
                Assert.Single(restarts);
            }
        }

        /// <summary>
        /// The IxtaVexWizard registrations ApplicationModule.Initialize makes, read from its code:
        /// Initialize also creates the module's views, which need WPF.
        /// </summary>
        private static IEnumerable<Type> RegisteredWizards()
        {
            var initialize = typeof(ApplicationModule).GetMethod(nameof(ApplicationModule.Initialize));
            var il = initialize.GetMethodBody().GetILAsByteArray();
            for (int i = 0; i + 4 < il.Length; i++)
            {
                // call and callvirt, with the method's token.
                if (il[i] != 0x28 && il[i] != 0x6F)
                    continue;
                MethodBase method;
                try
                {
                    method = initialize.Module.ResolveMethod(BitConverter.ToInt32(il, i + 1));
                }
                catch (Exception)
                {
                    continue;
                }

                if (method.Name == "RegisterType" && method.IsGenericMethod && method.GetGenericArguments()[0] == typeof(IxtaVexWizard))
                    yield return method.GetGenericArguments()[1];
            }
        }

        [Fact]
        public void TheWizardListHoldsTheGhsPipeAmmoniaAndGenericWizards()
        {
            Assert.Equal(new[] { typeof(TalbeRia.GHSWizard.GHSWizard), typeof(TalbeRia.PipeWizard.PipeWizard), typeof(TalbeRia.PipeWizard.AmmoniaWizard), typeof(TalbeRia.GenericLabelWizard.GenericLabelWizard) },
                RegisteredWizards());
        }
    }
}
