/*
 * Edits the options of a CSV data source through a dialog interaction. When a request arrives, the
 * data source's file name, separator, header flag and embed mode are copied into bindable
 * properties. On a confirmed finish, only the values that differ are written back, and the working
 * state is cleared. The open-file command publishes an event whose payload is a callback. When a
 * subscriber invokes that callback with an existing path, the data source's provider is replaced
 * at once, so a request must already have set DataSource.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Input;
using TalbeRia.App.Properties;
using TalbeRia.Core.Diagrams.Data.Csv;
using TalbeRia.Shared;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Events;

namespace TalbeRia.App.EditModule.ViewModels
{
    public class DataSourceOptionsViewModel : NotificationViewModelBase<DataSourceOptionsInteraction>
    {
        /// <summary>
        /// Each entry pairs a separator character with its localized display label, so a selector
        /// can bind to the label and store the character.
        /// </summary>
        private static readonly Tuple<char, string>[] AvailableSeparatorsStatic =
        {
            Tuple.Create(',', Resources.DataSourceOptionsView_Separators_Comma),
            Tuple.Create(';', Resources.DataSourceOptionsView_Separators_Semicolon),
            Tuple.Create(':', Resources.DataSourceOptionsView_Separators_Colon),
            Tuple.Create('\t', Resources.DataSourceOptionsView_Separators_Tab),
            Tuple.Create('|', Resources.DataSourceOptionsView_Separators_Bar)
        };
        /// <summary>
        /// Only these two modes are offered for selection, even if CsvEmbedMode defines others.
        /// </summary>
        private readonly CsvEmbedMode[] embedModes = { CsvEmbedMode.Full, CsvEmbedMode.None };

        private string dataFile;
        private string title;
        private char separator;
        private bool hasHeaders;
        private CsvEmbedMode embedMode;
        private readonly DelegateCommand openFileCommand;
        private readonly IEventAggregator eventAggregator;
        private CsvDataSource dataSource;

        public DataSourceOptionsViewModel(IEventAggregator eventAggregator)
        {
            this.openFileCommand = new DelegateCommand(OpenFile);
            this.eventAggregator = eventAggregator;

            // Starts with no data source and a culture-based default separator until the first
            // request arrives.
            ClearValues();
        }

        public CsvEmbedMode[] EmbedModes
        {
            get { return embedModes; }
        }

        public IEnumerable<Tuple<char, string>> AvailableSeparators
        {
            get { return AvailableSeparatorsStatic; }
        }

        public ICommand OpenFileCommand
        {
            get { return this.openFileCommand; }
        }

        public CsvEmbedMode EmbedMode
        {
            get { return this.embedMode; }
            set { SetProperty(ref this.embedMode, value); }
        }

        public CsvDataSource DataSource
        {
            get { return this.dataSource; }
            private set { SetProperty(ref this.dataSource, value); }
        }

        public char Separator
        {
            get { return this.separator; }
            set { SetProperty(ref this.separator, value); }
        }

        public bool HasHeaders
        {
            get { return this.hasHeaders; }
            set { SetProperty(ref this.hasHeaders, value); }
        }

        public string DataFile
        {
            get { return this.dataFile; }
            set { SetProperty(ref this.dataFile, value); }
        }

        public string Title
        {
            get { return this.title; }
            private set { SetProperty(ref this.title, value); }
        }

        protected override void OnRequestChanged(DataSourceOptionsInteraction newNotification)
        {
            Title = newNotification.Title;
            // The request's data source is expected to be a CsvDataSource, because the following
            // lines read from it directly.
            DataSource = newNotification.DataSource as CsvDataSource;
            // DataFile stays null when the provider is not file-based, for example when the data
            // is embedded.
            DataFile = (DataSource.DataProvider as CsvDataSource.FileCsvDataProvider)?.Filename;
            Separator = DataSource.ValueSeparator;
            HasHeaders = DataSource.HasHeaders;
            EmbedMode = DataSource.EmbedMode;
        }

        protected override void BeforeFinishInteraction(DataSourceOptionsInteraction request)
        {
            if (!request.Confirmed)
            {
                return;
            }
            // Each value is assigned only when it differs, so the data source's setters run only
            // for real changes.
            if (DataSource.ValueSeparator != Separator)
            {
                DataSource.ValueSeparator = Separator;
            }
            if (DataSource.HasHeaders != HasHeaders)
            {
                DataSource.HasHeaders = HasHeaders;
            }
            if (DataSource.EmbedMode != EmbedMode)
            {
                DataSource.EmbedMode = EmbedMode;
            }

            // Clearing happens only after a confirmed finish. A cancelled dialog keeps its values,
            // but the next request overwrites them all.
            ClearValues();
        }

        /// <summary>
        /// Resets only the data source, the file and the separator. HasHeaders, EmbedMode and Title
        /// keep their last values.
        /// </summary>
        private void ClearValues()
        {
            DataSource = null;
            DataFile = null;
            // Uses the first character of the culture's list separator, for example ',' under
            // en-US or ';' under de-DE.
            Separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator.First();
        }

        private void OpenFile()
        {
            // The callback itself is published. The subscriber that handles the event decides how
            // the file is chosen and calls back with its path.
            eventAggregator.GetEvent<SelectDataSourceFileEvent>().Publish(OpenDataSourceFile);
        }

        void OpenDataSourceFile(string filename)
        {
            // A null, empty or nonexistent path is ignored, which leaves the current provider and
            // DataFile unchanged.
            if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
            {
                return;
            }
            // The new provider is applied straight to the data source. Unlike the other options,
            // it takes effect even if the dialog is later cancelled.
            DataSource.DataProvider = new CsvDataSource.FileCsvDataProvider(filename);
            DataFile = filename;
        }
    }
}
