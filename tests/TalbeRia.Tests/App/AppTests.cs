using System;
using Prism.Events;
using TalbeRia.App.ApplicationModule.ViewModels;
using Unity;
using Xunit;

namespace TalbeRia.Tests.App
{
    /// <summary>
    /// The app's start path and its ApplicationModule screens, through the program's own
    /// registrations, below the views.
    /// </summary>
    public class AppTests
    {
        [Fact]
        public void TheChangeLogShowsTheLatestReleaseOfTheEmbeddedNotesAndTheRunningVersion()
        {
            var container = new UnityContainer();
            container.RegisterInstance<IEventAggregator>(new EventAggregator());

            var changeLog = container.Resolve<AppVersionChangeLogViewModel>();

            // No product is installed through Windows Installer here, so the assembly's version shows.
            Assert.Equal(typeof(AppVersionChangeLogViewModel).Assembly.GetName().Version, changeLog.ApplicationVersion);
            Assert.StartsWith("- Design labels", changeLog.VersionChangeLog);
        }
    }
}
