/*
 * Exercises the editor module's view models and services without the WPF editor. The areas covered
 * are the symbol and picture history kept in the current user's registry, the symbol dialog before
 * its catalogue loads, barcode data sources and their previews, relinking missing CSV files, and
 * applying CSV options. History tests run inside HistoryScope so the registry values they touch
 * are put back. Barcode tests install InlineContext and restore the previous context in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Regions;
using TalbeRia.App.EditModule;
using TalbeRia.App.EditModule.Events;
using TalbeRia.App.EditModule.ViewModels;
using TalbeRia.App.Model;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Data;
using TalbeRia.Core.Diagrams.Data.Csv;
using TalbeRia.Core.Diagrams.Items.BarcodeDataSource;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Infrastructure.Persistance;
using TalbeRia.Shared;
using TalbeRia.Tests.Core;
using TalbeRia.Tests.Infrastructure;
using Unity;
using Xunit;
using SymbolInfo = TalbeRia.App.EditModule.Models.SymbolInfo;

namespace TalbeRia.Tests.EditModule
{
    // EditViewModel and the editor's views hold WPF visual types (brushes, routed commands), which
    // Mono cannot load; these tests run the editor's jobs through the view models and services
    // below them, made as EditModule and the editor make them.
    public class EditModuleTests
    {
        /// <summary>Runs continuations posted to it at once, in order, as the UI thread would.</summary>
        private class InlineContext : SynchronizationContext
        {
            /// <summary>
            /// Calls the callback at once on the posting thread instead of queueing it, so updates
            /// posted to the context need no message loop.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => d(state);
        }

        /// <summary>Puts back the editor's history (HKCU\2017) that a test wrote.</summary>
        private sealed class HistoryScope : IDisposable
        {
            /// <summary>
            /// CreateSubKey opens the key, or creates it if missing, and the key stays open until
            /// Dispose.
            /// </summary>
            private readonly RegistryKey key = Registry.CurrentUser.CreateSubKey("2017");
            private readonly string[] names = { SerializationCategories.Images, SerializationCategories.Symbols };
            private readonly object[] saved;

            public HistoryScope()
            {
                // The values are saved and then deleted so that each test starts with empty
                // history in both categories. GetValue gives null for a missing value, which
                // Dispose takes as "delete".
                saved = names.Select(n => key.GetValue(n)).ToArray();
                foreach (var name in names)
                    key.DeleteValue(name, false);
            }

            public void Dispose()
            {
                // Writes each saved value back, or deletes the value the test wrote if none
                // existed before.
                for (var i = 0; i < names.Length; i++)
                {
                    if (saved[i] != null)
                        key.SetValue(names[i], saved[i]);
                    else
                        key.DeleteValue(names[i], false);
                }
                key.Dispose();
            }
        }

        /// <summary>The history services as EditModule registers them, with the categories the editor opens.</summary>
        private static IPersistanceService OpenHistory()
        {
            // Each call uses a new container and so a new PersistanceService over the same
            // registry key; a second call reads what an earlier one wrote, like the next session.
            var container = new UnityContainer();
            container.RegisterInstance<ISymbolFactory>(new SymbolFactory(null));
            container.RegisterInstance<IPersist<ItemTimestamp>>(new RegistryPersist<ItemTimestamp>("2017"));
            container.RegisterType<ITimestampItemFactory, TimestampItemFactory>();
            container.RegisterType<IPersistanceService, PersistanceService>();
            var history = container.Resolve<IPersistanceService>();
            // Registers the two categories that the tests record into and read views from; the
            // numbers are passed as given.
            history.RegisterCategory(SerializationCategories.Images, 4, 12);
            history.RegisterCategory(SerializationCategories.Symbols, 4, 12);
            return history;
        }

        /// <summary>What the editor records when it places a symbol (EditViewModel.AddSymbol).</summary>
        private static void Record(IPersistanceService history, ISymbol symbol, string category)
        {
            // The timestamp is keyed by the symbol's Identifier under the Default category, and
            // recording the same identifier again counts as another hit, as the popular view
            // shows.
            history.AddItem(category, new SymbolInfo(symbol, category, new ItemTimestamp(symbol.Identifier, SerializationCategories.Default)));
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls every 10 ms for up to 1000 tries, then checks once more so that a timeout
            // fails the test.
            for (var i = 0; i < 1000 && !condition(); i++)
                Thread.Sleep(10);
            Assert.True(condition());
        }

        [Fact]
        public void RecentAndPopularSymbolsAndSvgPicturesAreReadBackInTheNextSession()
        {
            using (new HistoryScope())
            {
                var first = OpenHistory();
                // Symbol 7 is recorded twice and 9 once. The popular view therefore lists @7 with
                // 2 hits before @9 with 1, and the recent view holds two entries, not three.
                Record(first, DatabaseSymbolInfo.FromDatabase(7, "GHS02", "GHS", "<svg/>"), SerializationCategories.Symbols);
                Record(first, DatabaseSymbolInfo.FromDatabase(9, "GHS05", "GHS", "<svg/>"), SerializationCategories.Symbols);
                Record(first, DatabaseSymbolInfo.FromDatabase(7, "GHS02", "GHS", "<svg/>"), SerializationCategories.Symbols);
                // An SVG file opened as a picture is recorded among the pictures.
                Record(first, new FileSymbol("/labels/arrow.svg"), SerializationCategories.Images);

                // Nothing in memory is shared with first; this history sees only what was stored
                // in the registry.
                var next = OpenHistory();

                var popular = next.GetPopularView(SerializationCategories.Symbols).Cast<SymbolInfo>().ToList();
                Assert.Equal(new[] { "@7", "@9" }, popular.Select(s => ((ISymbol)s).Identifier));
                Assert.Equal(new uint[] { 2, 1 }, popular.Select(s => s.Timestamp.HitCount));
                Assert.Equal(2, next.GetRecentView(SerializationCategories.Symbols).Count());
                var picture = Assert.IsType<SymbolInfo>(Assert.Single(next.GetRecentView(SerializationCategories.Images)));
                Assert.Equal(new FileSymbol("/labels/arrow.svg").Identifier, ((ISymbol)picture).Identifier);
            }
        }

        [Fact]
        public void AStoredEntryOfAnUnknownTypeLeavesTheHistoryUsable()
        {
            using (new HistoryScope())
            {
                // An entry whose type the factory cannot build is written straight to the store
                // before the history opens.
                new RegistryPersist<ItemTimestamp>("2017").InsertItem(SerializationCategories.Symbols, new ItemTimestamp("@3", "Unknown"));
                var history = OpenHistory();

                // The unknown entry is left out of the views, but recording still works. The store
                // keeps both entries, 2 in all, so the unknown one is skipped rather than deleted.
                Assert.Empty(history.GetRecentView(SerializationCategories.Symbols));
                Record(history, DatabaseSymbolInfo.FromDatabase(7, "GHS02", "GHS", "<svg/>"), SerializationCategories.Symbols);

                Assert.Single(history.GetPopularView(SerializationCategories.Symbols));
                Assert.Equal(2, new RegistryPersist<ItemTimestamp>("2017").GetItems(SerializationCategories.Symbols).Count);
            }
        }

        /// <summary>
        /// The printer service while the symbol catalogue is still loading: its symbols never come.
        /// </summary>
        private sealed class SymbolsStillLoading : RealProxy
        {
            public SymbolsStillLoading()
                : base(typeof(IPrinterManagementService))
            {
            }

            /// <summary>
            /// Answers every call with a task from a TaskCompletionSource that is never set, so the
            /// task never completes, whichever method was called.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var symbols = new TaskCompletionSource<IReadOnlyCollection<DatabaseSymbolInfo>>().Task;
                return new ReturnMessage(symbols, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void TheSymbolDialogOpensBeforeTheSymbolsHaveLoaded()
        {
            // GetTransparentProxy yields an IPrinterManagementService whose calls all go to Invoke
            // above.
            var viewModel = new SymbolViewModel((IPrinterManagementService)new SymbolsStillLoading().GetTransparentProxy());

            // Setting the notification, as opening the dialog does, must not block or throw while
            // the symbols are pending; the category and the symbol list stay null.
            viewModel.Notification = new SymbolSelectInteractionRequest();

            Assert.Null(viewModel.SelectedCategory);
            Assert.Null(viewModel.Symbols);
        }

        [Fact]
        public void ABarcodeReadsASequenceWithLeadingZeroesAndThenACsvColumn()
        {
            var context = SynchronizationContext.Current;
            // The current context is saved here and put back in finally, so the inline context
            // does not stay on this thread for other tests.
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
            try
            {
                var aggregator = new EventAggregator();
                // A new barcode's fixed sample value (EditViewModel.AddBarcodeExecuted).
                var barcode = new TestBarcode { Source = new SingleValueBarcodeDataSource("123") };
                var data = new BarcodeDataViewModel(barcode, aggregator);
                // The test expects the wrappers in a fixed order, single value, sequence, then
                // data file, with the single value wrapper selected for a barcode that holds a
                // single value source.
                var wrappers = data.AvailableDataSources.ToArray();
                Assert.Same(wrappers[0], data.SelectedDataSource);

                var sequence = Assert.IsType<SequenceBarcodeDataSourceWrapper>(wrappers[1]);
                data.SelectedDataSource = sequence;
                // A start of "0008", an increment of 2 and a three-label end condition give 0008,
                // 0010, 0012, so each value keeps the start value's width with its leading zeroes.
                sequence.StartValue = "0008";
                sequence.IncrementValue = 2;
                var count = sequence.AvailableEndConditions.OfType<NumberOfLabelsSequenceEndCondition>().Single();
                count.MaxCount = 3;
                sequence.SelectedEndCondition = count;

                // Choosing the sequence wrapper has replaced the barcode's source with a
                // SequenceBarcodeDataSource.
                Assert.IsType<SequenceBarcodeDataSource>(barcode.Source);
                Assert.Equal("0008", sequence.StartValue);
                Assert.Equal("0008, 0010, 0012", data.PreviewText);

                // The data file choice asks the editor for a column (EditViewModel.RequestDataView);
                // the data source dialog answers with the column the user picked.
                var csv = new CsvDataSource { Name = "Parts", HasHeaders = true, DataProvider = new CsvDataSource.TextCsvDataProvider("part,qty\nA1,5\nB2,6\nC3,7\nD4,8\n") };
                // The subscriber answers through the request's callback, Item2, with a view of the
                // part column.
                aggregator.GetEvent<BarcodeDataRequest>().Subscribe(request => request.Item2(csv.CreateViewBuilder().SelectColumn("part").Build()));
                var file = Assert.IsType<DataFileDataSourceWrapper>(wrappers[2]);
                data.SelectedDataSource = file;
                // The preview of the still empty data file source comes first.
                WaitFor(() => data.PreviewText == string.Empty);
                // Running GetDataCommand publishes BarcodeDataRequest. The answer becomes a
                // DataViewBarcodeDataSource over A1 to D4, and the preview shows the first three
                // values followed by "...".
                file.GetDataCommand.Execute(null);

                var source = Assert.IsType<DataViewBarcodeDataSource>(barcode.Source);
                Assert.Equal(new[] { "A1", "B2", "C3", "D4" }, source);
                WaitFor(() => data.PreviewText == "A1, B2, C3, ...");
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        [Fact]
        public void TheBarcodeDataPreviewFollowsTheValueTypedForANewBarcode()
        {
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
            try
            {
                // The preview starts from the sample value "123" and changes as soon as the
                // wrapper's Value is set.
                var data = new BarcodeDataViewModel(new TestBarcode { Source = new SingleValueBarcodeDataSource("123") }, new EventAggregator());
                Assert.Equal("123", data.PreviewText);

                ((SingleValueBarcodeDataSourceWrapper)data.SelectedDataSource).Value = "456";
                Assert.Equal("456", data.PreviewText);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        [Fact]
        public void AMissingCsvFileIsRelinkedToTheFileTheUserPicksOrItsLinkIsRemoved()
        {
            // A folder with a unique name keeps this test's files apart from others, and finally
            // deletes it with its contents.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                var found = Path.Combine(folder, "found.csv");
                File.WriteAllText(found, "part\nA1\n");
                var aggregator = new EventAggregator();
                // The data source manager that EditModule makes at start picks the file.
                var manager = new DataSourceManagementViewModel(new TestLogger(), aggregator, new RegionManager(new UnityContainer()));
                ((IInteractionRequest)manager.DataSourceFileRequest).Raised += (sender, e) =>
                {
                    // The handler stands in for the user at the open-file dialog: it checks the
                    // dialog kind, picks found.csv, confirms and calls back so the request can
                    // continue.
                    var request = (FileDialogInteractionRequest)e.Context;
                    Assert.Equal(FileDialogInteractionRequest.FileDialogType.Open, request.DialogType);
                    request.Filename = found;
                    request.Confirmed = true;
                    e.Callback();
                };

                var relinked = new CsvDataSource { Name = "parts.csv", HasHeaders = true, DataProvider = new CsvDataSource.FileCsvDataProvider(Path.Combine(folder, "parts.csv")) };
                var dropped = new CsvDataSource { Name = "old.csv", DataProvider = new CsvDataSource.FileCsvDataProvider(Path.Combine(folder, "old.csv")) };
                // Neither parts.csv nor old.csv exists, so both sources start unavailable.
                Assert.False(relinked.IsAvailable);
                Assert.False(dropped.IsAvailable);

                // The relink dialog EditViewModel.CheckDataSources raises for each missing source.
                var relink = new DataSourceRelinkViewModel(aggregator);
                var closed = 0;
                relink.FinishInteraction = () => closed++;
                relink.Notification = new DataSourceOptionsInteraction { DataSource = relinked };
                Assert.Equal("parts.csv", relink.DataFile);
                // The file is picked through the manager's DataSourceFileRequest handler above.
                // The source then reads found.csv, whose single header column is "part", and the
                // dialog closes once.
                relink.OpenFileCommand.Execute(null);

                Assert.True(relinked.IsAvailable);
                Assert.Equal(new[] { "part" }, relinked.GetColumns().Result);
                Assert.Equal(1, closed);

                relink.Notification = new DataSourceOptionsInteraction { DataSource = dropped };
                // Removing the link leaves the source unavailable and closes the dialog a second
                // time.
                relink.RemoveFileLinkCommand.Execute(null);

                Assert.False(dropped.IsAvailable);
                Assert.Equal(2, closed);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TheCsvOptionsAreWrittenToTheSourceOnlyWhenConfirmed()
        {
            // The sample text is split by ';' while the source starts with ',' and headers on.
            var csv = new CsvDataSource { ValueSeparator = ',', HasHeaders = true, EmbedMode = CsvEmbedMode.None, DataProvider = new CsvDataSource.TextCsvDataProvider("a;b\n1;2\n") };
            var options = new DataSourceOptionsViewModel(new EventAggregator()) { FinishInteraction = () => { } };
            // Only Full and None are offered, in that order.
            Assert.Equal(new[] { CsvEmbedMode.Full, CsvEmbedMode.None }, options.EmbedModes);

            options.Notification = new DataSourceOptionsInteraction { DataSource = csv };
            Assert.Equal(',', options.Separator);
            options.Separator = ';';
            options.HasHeaders = false;
            options.EmbedMode = CsvEmbedMode.Full;
            // OkCommand writes the edited separator, header flag and embed mode to the source.
            options.OkCommand.Execute(null);

            Assert.Equal(';', csv.ValueSeparator);
            Assert.False(csv.HasHeaders);
            Assert.Equal(CsvEmbedMode.Full, csv.EmbedMode);
            // Split on the new separator: two columns, not one.
            Assert.Equal(2, csv.GetColumns().Result.Length);
        }
    }
}
