/*
 * Holds the saved-labels folder shown on the library tab of the settings dialog.
 * ConfigureFromRequest loads it from the application directories, the relocate and restore
 * commands change it, and StoreUserChanges copies the current value back onto the settings
 * request. Relocating raises a folder-select interaction through SelectFolderRequest for the view
 * to answer, and the callback applies the choice. Each change of the location moves the label
 * files out of the old folder at once, not when StoreUserChanges runs.
 */
using TalbeRia.Infrastructure;
using TalbeRia.Shared;
using InteractionRequest = Prism.Interactivity.InteractionRequest;
using Prism.Commands;
using Prism.Mvvm;
using System.IO;
using System.Windows.Input;

namespace TalbeRia.App.ApplicationModule.ViewModels
{
    public class ConfigurationTab_LibraryViewModel : BindableBase, IApplicationSettingsInteractionRequestAware
    {
        // Fields and Variables
        private string savedLabelsLocation;
        private DelegateCommand relocateSavedLabelsCommand;
        private DelegateCommand restoreDefaultSavedLabelsCommand;
        private ApplicationDirectories applicationDirectories;
        private InteractionRequest.InteractionRequest<FileDialogInteractionRequest> selectFolderRequest;



        #region Constructor

        public ConfigurationTab_LibraryViewModel(ApplicationDirectories applicationDirectories)
        {
            this.applicationDirectories = applicationDirectories;

            this.relocateSavedLabelsCommand = new DelegateCommand(RelocateSavedLabelsExecute);
            // Restore is enabled only while the location differs from the default, and
            // ObservesProperty re-queries CanExecute whenever SavedLabelsLocation raises a change,
            // so the button follows both relocation and restore.
            this.restoreDefaultSavedLabelsCommand = new DelegateCommand(RestoreDefaultSavedLabelsExecute, RestoreDefaultSavedLabelsCanExecute);
            this.restoreDefaultSavedLabelsCommand.ObservesProperty(() => this.SavedLabelsLocation);

            this.selectFolderRequest = new InteractionRequest.InteractionRequest<FileDialogInteractionRequest>();
        }

        #endregion


        #region Interaction Properties & Commands

        public ICommand RelocateSavedLabels
        {
            get { return this.relocateSavedLabelsCommand; }
        }


        public ICommand RestoreDefaultSavedLabels
        {
            get { return this.restoreDefaultSavedLabelsCommand; }
        }


        /// <summary>
        /// The view binds to this to show the folder dialog, and the result comes back through
        /// OnSavedLabelsLocationSelected.
        /// </summary>
        public InteractionRequest.IInteractionRequest SelectFolderRequest
        {
            get { return this.selectFolderRequest; }
        }



        #endregion


        #region Binding Properties

        public string SavedLabelsLocation
        {
            get { return this.savedLabelsLocation; }
            // SetProperty raises PropertyChanged only when the value actually differs, and that
            // notification is what refreshes the restore command.
            private set { this.SetProperty(ref this.savedLabelsLocation, value); }
        }

        #endregion


        #region Public Methods

        public void ConfigureFromRequest(ApplicationSettingsInteractionRequest request)
        {
            this.SavedLabelsLocation = this.applicationDirectories.SavedLabels;
        }


        public void StoreUserChanges(ApplicationSettingsInteractionRequest request)
        {
            request.SavedLabelsLocation = this.SavedLabelsLocation;
        }
        #endregion


        #region Private Methods

        private void RelocateSavedLabelsExecute()
        {
            // notify interaction
            FileDialogInteractionRequest request = new FileDialogInteractionRequest
            {
                DialogType = FileDialogInteractionRequest.FileDialogType.DirectorySelect,
                Title = Properties.Resources.ConfigurationTab_LibraryView_SelectNewDirectory
            };
            this.selectFolderRequest.Raise(request, OnSavedLabelsLocationSelected);
        }


        private void RestoreDefaultSavedLabelsExecute()
        {
            if (this.SavedLabelsLocation == ApplicationDirectories.DefaultSavedLabels)
                return;

            // The old path is kept before the property changes so the files can still be moved out
            // of it into the default folder.
            string oldLocation = this.SavedLabelsLocation;
            this.SavedLabelsLocation = ApplicationDirectories.DefaultSavedLabels;
            MigrateSavedLabelsFiles(oldLocation, this.SavedLabelsLocation);
        }


        private void MigrateSavedLabelsFiles(string sourceLocation, string targetLocation)
        {
            // The saved labels move with their sub-folders. A file already at the new place is
            // kept, and the old one then stays where it was.
            if (string.IsNullOrEmpty(sourceLocation) || !Directory.Exists(sourceLocation))
                return;

            foreach (string file in Directory.GetFiles(sourceLocation, "*", SearchOption.AllDirectories))
            {
                // The relative part is found by cutting off the source prefix and trimming leading
                // separators, then put under the target; for example, source C:\A, file
                // C:\A\sub\x.lbl and target D:\B give D:\B\sub\x.lbl.
                string target = Path.Combine(targetLocation, file.Substring(sourceLocation.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                if (!File.Exists(target))
                {
                    // The target sub-folder is created first because File.Move fails when the
                    // directory is missing; source folders are left behind even when emptied.
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Move(file, target);
                }
            }
        }


        private bool RestoreDefaultSavedLabelsCanExecute()
        {
            return this.SavedLabelsLocation != ApplicationDirectories.DefaultSavedLabels;
        }

        private void OnSavedLabelsLocationSelected(FileDialogInteractionRequest request)
        {
            // Confirmed is a nullable bool, so a cancelled or dismissed dialog (false or null)
            // changes nothing, and picking the current folder is ignored so nothing is moved onto
            // itself.
            if (request.Confirmed == true && request.Filename != this.SavedLabelsLocation)
            {
                string oldLocation = this.SavedLabelsLocation;
                this.SavedLabelsLocation = request.Filename;
                MigrateSavedLabelsFiles(oldLocation, this.SavedLabelsLocation);
            }
        }

        #endregion
    }
}
