using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using NounSharp;
using Prism.Logging;
using TalbeRia.App.EditModule.ViewModels;
using Unity;
using Xunit;

namespace TalbeRia.Tests.EditModule
{
    public class NounProjectSearchTests
    {
        private const string Svg = "<svg xmlns='http://www.w3.org/2000/svg' viewBox='0 0 24 24'><path d='M0 12h24' /></svg>";

        /// <summary>
        /// The icon search of the editor's online symbol dialog, in an application domain whose
        /// configuration file points NounProjectIcons at a folder, as the program's own
        /// configuration file would (Mono's unloading of a domain upsets the other tests'
        /// domains, so it stays until the end of the run). Choosing an icon ends in SymbolInfo,
        /// whose size is measured through WPF drawings that Mono lacks, so the test stops at the
        /// search and its pages.
        /// </summary>
        [Fact]
        public void SearchFindsTheMatchingIconsOfTheFolderAndLoadMorePagesOn()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
            var expected = Enumerable.Range(0, 50).Select(i => $"Arrow-{i:D2}.svg").ToList();
            expected.Insert(2, "arrow-01b.svg");
            foreach (var name in expected.Concat(new[] { "star.svg", "arrow.png" }))
                File.WriteAllText(Path.Combine(folder.FullName, name), Svg);
            var config = Path.Combine(folder.FullName, "search.config");
            File.WriteAllText(config, $"<configuration><appSettings><add key='NounProjectIcons' value='{folder.FullName}' /></appSettings></configuration>");
            var domain = AppDomain.CreateDomain("nounproject", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                var runner = (SearchRunner)domain.CreateInstanceAndUnwrap(typeof(SearchRunner).Assembly.FullName, typeof(SearchRunner).FullName);

                var found = runner.Search("ARROW");
                Assert.Equal(expected.Take(48), found.Select(Path.GetFileName));
                Assert.Equal(new Uri(Path.Combine(folder.FullName, "Arrow-00.svg")).AbsoluteUri, found[0]);

                Assert.Equal(expected, runner.LoadMore().Select(Path.GetFileName));
                Assert.True(runner.SearchFindsNothing("circle"));
            }
            finally
            {
                folder.Delete(true);
            }
        }

        public class SearchRunner : MarshalByRefObject
        {
            private readonly NounProjectSymbolViewModel viewModel;
            private readonly RecordingLogger logger = new RecordingLogger();

            public SearchRunner()
            {
                // The service as EditModule registers it, and the dialog's view model made by the
                // container as the view's locator makes it, for a new request.
                var container = new UnityContainer();
                container.RegisterInstance<INounProjectService>(new NounProjectService("YOUR_NOUN_PROJECT_API_KEY", "YOUR_NOUN_PROJECT_API_SECRET"));
                container.RegisterInstance<ILoggerFacade>(logger);
                viewModel = container.Resolve<NounProjectSymbolViewModel>();
                viewModel.Notification = new SymbolSelectInteractionRequest();
            }

            public string[] Search(string term)
            {
                viewModel.SearchTerm = term;
                return Run(viewModel.SearchCommand);
            }

            public string[] LoadMore()
            {
                return Run(viewModel.LoadMoreCommand);
            }

            public bool SearchFindsNothing(string term)
            {
                viewModel.SearchTerm = term;
                return Run(viewModel.SearchCommand).Length == 0 && viewModel.NothingFound;
            }

            /// <summary>
            /// The icons the dialog shows once the command has run. A failed search is only logged
            /// by the view model (and shows no list), so the log is what the test reports then.
            /// </summary>
            private string[] Run(ICommand command)
            {
                command.Execute(null);
                if (viewModel.Icons == null)
                    throw new InvalidOperationException("No icons shown; logged: " + string.Join("; ", logger.Messages));
                return viewModel.Icons.Select(i => i.IconUrl).ToArray();
            }
        }

        private class RecordingLogger : ILoggerFacade
        {
            public readonly List<string> Messages = new List<string>();

            public void Log(string message, Category category, Priority priority)
            {
                Messages.Add(message);
            }
        }
    }
}
