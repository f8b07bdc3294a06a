using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using TalbeRia.App;
using TalbeRia.App.ApplicationModule.ViewModels;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Tests.App;
using TalbeRia.Tests.Infrastructure;
using Unity;
using Xunit;

namespace TalbeRia.Tests.Shared
{
    /// <summary>
    /// A language offered on the settings' General tab, stored and applied at the next start, gives
    /// the strings of that language in every part whose screens show strings (the satellite
    /// assemblies the build puts beside the program).
    /// </summary>
    [Collection("Settings file")]
    public class LanguageResourcesTests
    {
        /// <summary>The bootstrapper of the next start, past its container.</summary>
        private class NextStart : Bootstrapper
        {
            public NextStart(IUnityContainer container)
            {
                Container = container;
            }
        }

        [Fact]
        public void EachOfferedLanguageStoredInTheSettingsGivesItsOwnStringsInEveryPartAtTheNextStart()
        {
            // Controls' string tables are internal; the editor's undo names come from this one.
            var controls = (ResourceManager)typeof(TalbeRia.Controls.Diagrams.Unit).Assembly
                .GetType("TalbeRia.Controls.Properties.Resources")
                .GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            var strings = new (string Part, ResourceManager Manager, string Key)[]
            {
                ("App", TalbeRia.App.Properties.Resources.ResourceManager, nameof(TalbeRia.App.Properties.Resources.AppRestartDialog_Title)),
                ("Controls", controls, "DeleteItem"),
                ("GHSWizard", TalbeRia.GHSWizard.Properties.Resources.ResourceManager, nameof(TalbeRia.GHSWizard.Properties.Resources.WizardStep_SupplySelect_Label_Language)),
                ("Infrastructure", TalbeRia.Infrastructure.Properties.Resources.ResourceManager, nameof(TalbeRia.Infrastructure.Properties.Resources.PrintPreviewView_Button_Print)),
                ("PipeWizard", TalbeRia.PipeWizard.Properties.Resources.ResourceManager, nameof(TalbeRia.PipeWizard.Properties.Resources.PressureLevel_High)),
            };
            var offered = new ConfigurationTab_GeneralViewModel().AvailableLanguages.Where(l => !l.IsDefault).ToList();
            var english = new List<string>();
            var uiCulture = Thread.CurrentThread.CurrentUICulture;

            using (new SettingsFileScope())
            {
                try
                {
                    foreach (var language in offered)
                    {
                        // What the General tab stores on OK, read back by the next start.
                        var settings = AppTests.CreateContainer().Resolve<IAppSettingsService>();
                        settings.UpdateSettings(new ApplicationSettings.ApplicationSettingsBuilder().CopyFrom(settings.GetSettings())
                            .SetDisplayLanguage(language.Culture.TwoLetterISOLanguageName).Build());
                        new NextStart(AppTests.CreateContainer()).ApplyLanguage();

                        Assert.Equal(language.Culture.Name, Thread.CurrentThread.CurrentUICulture.Name);
                        // The generated properties ask their ResourceManager with no culture, that is
                        // with the thread's UI culture.
                        foreach (var (part, manager, key) in strings)
                        {
                            if (manager.GetString(key) == manager.GetString(key, CultureInfo.InvariantCulture))
                                english.Add(language.Culture.Name + " " + part);
                        }
                    }
                }
                finally
                {
                    Thread.CurrentThread.CurrentUICulture = uiCulture;
                }
            }

            Assert.Equal(4, offered.Count);
            Assert.Empty(english);
        }
    }
}
