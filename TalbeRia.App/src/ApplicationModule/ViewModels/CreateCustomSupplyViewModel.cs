/*
 * Backs a form for defining a custom supply: SKU, width and optional length, continuous or gap
 * type, allowed orientations, LT9 flag, and either a background image file or a selected color.
 * The constructor wires up the commands and interaction requests, then loads the color list
 * asynchronously and assigns it on the UI synchronization context. Navigating to the view and
 * cancelling both reset the form to its defaults. The create command runs its checks in a fixed
 * order and stops at the first failure, most checks raising an error notification. When all pass,
 * it encodes any image as PNG, stores the supply through the printer management service and
 * navigates back on success.
 */
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Regions;
using TalbeRia.App.Properties;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.ViewModels;

using TalbeRia.Infrastructure.Model;
using TalbeRia.Shared;

using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;
using System.Printing;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace TalbeRia.App.ApplicationModule.ViewModels
{
    /// <summary>
    /// This class defines the command logic for the CreateCustomSupplyView.
    /// </summary>
    public class CreateCustomSupplyViewModel : HeaderedViewModel
    {
        private string _SKU;
        private string _SelectedImage;
        /// <summary>
        /// Full path returned by the file dialog; IsValidGraphic and the PNG encoding in
        /// CreateMaterialAsync read it, and ResetValues clears it.
        /// </summary>
        private string _Filename;
        private bool _IsLabelContinues;
        private bool _CanBeLandscape;
        private bool _CanBeInvertedLandscape;
        private bool _CanBePortrait;
        private bool _CanBeInvertedPortrait;
        private bool _HasBackgroundGraphic;
        private bool _IsLT9Supply;
        /// <summary>
        /// Null means the field was left empty; LabelWidth must be non-null and non-zero before
        /// storing, while LabelLength may stay null for a continuous label.
        /// </summary>
        private float? _LabelLength;
        private float? _LabelWidth;

        private SupplyBrowser _supplyBrowser;

        private ICommand _createLabelCommand;
        private ICommand _browseFilesCommand;
        private ICommand _cancelCommand;

        /// <summary>
        /// Raised to have the view show an open-file dialog; the view hands the chosen file back
        /// through the callback given to Raise.
        /// </summary>
        private InteractionRequest<FileDialogInteractionRequest> _fileDialogRequest;
        /// <summary>
        /// Shared by the validation checks and by a faulted create task, each showing its message
        /// under the common request-error title.
        /// </summary>
        private InteractionRequest<Notification> _errorNotificationRequest;

        private IPrinterManagementService _printerManagementService;

        private IEnumerable<SupplyColor> _colors;
        private SupplyColor _selectedColor;

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateCustomSupplyViewModel"/> class.
        /// </summary>
        /// <param name="regionManager">The region manager service.</param>
        /// <param name="printerManagementService">The printer management service.</param>
        /// <param name="supplyBrowser">The supply browser.</param>
        public CreateCustomSupplyViewModel(IRegionManager regionManager, IPrinterManagementService printerManagementService, SupplyBrowser supplyBrowser)
            : base(regionManager)
        {
            _supplyBrowser = supplyBrowser;
            _printerManagementService = printerManagementService;

            _createLabelCommand = new DelegateCommand(CreateMaterial);
            _browseFilesCommand = new DelegateCommand(DisplayGraphicBrowser);
            _cancelCommand = new DelegateCommand(Cancel);

            _fileDialogRequest = new InteractionRequest<FileDialogInteractionRequest>();
            _errorNotificationRequest = new InteractionRequest<Notification>();

            _helpCommand = new DelegateCommand(ShowMyHelp);

            // The continuation runs on the synchronization context captured here, so Colors is
            // assigned on the constructing thread where bindings observe it; until then Colors is
            // null. Distinct with SupplyColorNameComparer keeps the first color of each Name, e.g.
            // two entries named "Red" become one.
            printerManagementService.GetAvailableColors()
                .ContinueWith(t =>
                {
                    this.Colors = t.Result.Distinct(new SupplyColorNameComparer()).ToArray();
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Gets the create material command.
        /// </summary>
        public ICommand CreateLabelCommand
        {
            get { return _createLabelCommand; }
        }

        /// <summary>
        /// Gets the browse files command.
        /// </summary>
        public ICommand BrowseFilesCommand
        {
            get { return _browseFilesCommand; }
        }

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        public ICommand CancelCommand
        {
            get { return _cancelCommand; }
        }

        /// <summary>
        /// Gets the file dialog request.
        /// </summary>
        public IInteractionRequest FileDialogRequest
        {
            get { return _fileDialogRequest; }
        }

        /// <summary>
        /// Gets the error notification request.
        /// </summary>
        public IInteractionRequest ErrorNotificationRequest
        {
            get { return _errorNotificationRequest; }
        }

        /// <summary>
        /// Gets the supply browser.
        /// </summary>
        public SupplyBrowser SupplyBrowser
        {
            get { return _supplyBrowser; }
        }

        /// <summary>
        /// Gets or sets the SKU.
        /// </summary>
        public string SKU
        {
            get { return this._SKU; }
            set { this.SetProperty(ref this._SKU, value); }
        }

        /// <summary>
        /// Gets or sets the colors
        /// </summary>
        public IEnumerable<SupplyColor> Colors
        {
            get { return this._colors; }
            // Private setter, so only the color-loading continuation in the constructor assigns
            // the list.
            private set { this.SetProperty(ref this._colors, value); }
        }

        /// <summary>
        /// Gets or sets the selected color
        /// </summary>
        public SupplyColor SelectedColor
        {
            get { return this._selectedColor; }
            set { this.SetProperty(ref this._selectedColor, value); }
        }

        /// <summary>
        /// Gets or sets the name of the selected image.
        /// </summary>
        public string SelectedImageName
        {
            get { return this._SelectedImage; }
            set { this.SetProperty(ref this._SelectedImage, value); }
        }

        /// <summary>
        /// Gets or sets the supply continues flag.
        /// </summary>
        public bool IsLabelContinues
        {
            get { return this._IsLabelContinues; }
            set { this.SetProperty(ref this._IsLabelContinues, value); }
        }

        /// <summary>
        /// Gets or sets the landscape orientation flag.
        /// </summary>
        public bool CanBeLandscape
        {
            get { return this._CanBeLandscape; }
            set { this.SetProperty(ref this._CanBeLandscape, value); }
        }

        /// <summary>
        /// Gets or sets the inverted landscape orientation flag.
        /// </summary>
        public bool CanBeInvertedLandscape
        {
            get { return this._CanBeInvertedLandscape; }
            set { this.SetProperty(ref this._CanBeInvertedLandscape, value); }
        }

        /// <summary>
        /// Gets or sets the portrait orientation flag.
        /// </summary>
        public bool CanBePortrait
        {
            get { return this._CanBePortrait; }
            set { this.SetProperty(ref this._CanBePortrait, value); }
        }

        /// <summary>
        /// Gets or sets the inverted portrait orientation flag.
        /// </summary>
        public bool CanBeInvertedPortrait
        {
            get { return this._CanBeInvertedPortrait; }
            set { this.SetProperty(ref this._CanBeInvertedPortrait, value); }
        }

        /// <summary>
        /// Gets or sets the has background graphic flag.
        /// </summary>
        public bool HasBackgroundGraphic
        {
            get { return this._HasBackgroundGraphic; }
            set { this.SetProperty(ref this._HasBackgroundGraphic, value); }
        }

        /// <summary>
        /// Gets or sets the is LT9 supply flag.
        /// </summary>
        public bool IsLT9Supply
        {
            get { return this._IsLT9Supply; }
            set { this.SetProperty(ref this._IsLT9Supply, value); }
        }

        /// <summary>
        /// Gets or sets the label length.
        /// </summary>
        public float? LabelLength
        {
            get { return this._LabelLength; }
            set { this.SetProperty(ref this._LabelLength, value); }
        }

        /// <summary>
        /// Gets or sets the label width.
        /// </summary>
        public float? LabelWidth
        {
            get { return this._LabelWidth; }
            set { this.SetProperty(ref this._LabelWidth, value); }
        }

        /// <summary>
        /// Called when the view navigate to this viewModel
        /// </summary>
        /// <param name="navigationContext">The current navigation context</param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);

            // Resetting on every navigation means a reopened form shows defaults instead of the
            // previous entry.
            this.ResetValues();
        }

        private void Cancel()
        {
            // Clears the form before leaving.
            this.ResetValues();
            this.GoBack();
        }

        /// <summary>
        /// Defaults: continuous label, landscape and portrait allowed, inverted orientations off,
        /// no LT9, no graphic, and empty size, SKU and image name. SelectedColor and Colors are
        /// left untouched, so a previously chosen color stays selected.
        /// </summary>
        private void ResetValues()
        {
            LabelLength = null;
            LabelWidth = null;
            IsLabelContinues = true;
            IsLT9Supply = false;
            CanBeInvertedLandscape = false;
            CanBeInvertedPortrait = false;
            CanBeLandscape = true;
            CanBePortrait = true;
            this._Filename = null;
            HasBackgroundGraphic = false;
            this.SKU = null;
            SelectedImageName = null;
        }

        private void DisplayGraphicBrowser()
        {
            FileDialogInteractionRequest request = FileDialogInteractionRequest.CreateImageFileDialogInteractionRequest();
            request.DialogType = FileDialogInteractionRequest.FileDialogType.Open;
            request.Title = Properties.Resources.CreateCustomSupplyView_GraphicFileDialog_Title;

            // Only a confirmed response updates the stored path and the displayed name; a
            // cancelled dialog keeps any earlier choice.
            this._fileDialogRequest.Raise(request, response =>
                {
                    if (response.Confirmed)
                    {
                        this._Filename = response.Filename;
                        this.SelectedImageName = response.Filename;
                    }
                });
        }

        /// <summary>
        /// Command handler: starts the async creation without awaiting it and handles the outcome
        /// in a continuation on the UI context.
        /// </summary>
        private void CreateMaterial()
        {
            this.CreateMaterialAsync()
                .ContinueWith(t =>
                {
                    // An exception from CreateMaterialAsync is reported here, on the UI thread.
                    // The view navigates back only after a successful store; a failed validation
                    // or store leaves the form as it is.
                    if (t.IsFaulted)
                    {
                        // GetBaseException unwraps the AggregateException so the innermost
                        // exception's message is shown.
                        this._errorNotificationRequest.Raise(new Notification { Title = Properties.Resources.Common_RequestError_FormTitle, Content = t.Exception.GetBaseException().Message });
                        return;
                    }

                    if (t.Result)
                        this.GoBack();
                }
                , TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Returns true only when the store call reports success, and false when any check fails or
        /// the store is unsuccessful. Checks run in this order and stop at the first failure, so
        /// the user sees one error at a time.
        /// </summary>
        private async Task<bool> CreateMaterialAsync()
        {
            if (!await this.CheckSukAsync(this.SKU))
                return false;

            if (!this.IsValidWidthSpecified())
                return false;

            if (!this.IsValidLengthSpecified())
                return false;

            if (!this.IsValidOrientationSpecified())
                return false;

            // Snapshot in fixed order Landscape, Portrait, ReverseLandscape, ReversePortrait; the
            // first entry becomes the primary orientation, the second (if any) the secondary, and
            // later ones are not passed. Example: Portrait and ReversePortrait enabled gives
            // primary Portrait, secondary ReversePortrait. IsValidOrientationSpecified guarantees
            // at least one entry, so orientations[0] exists.
            var orientations = this.Orientations.ToArray();

            byte[] renderedGraphic = null;
            // With a graphic, the chosen file is re-encoded as PNG bytes whatever its original
            // format; without one, a selected color is required instead and renderedGraphic stays
            // null.
            if (this.HasBackgroundGraphic)
            {
                if (!this.IsValidGraphic())
                    return false;

                // new Uri throws on a relative path, and such an exception surfaces through the
                // fault handler in CreateMaterial.
                var srcImage = new BitmapImage(new Uri(this._Filename));
                using (var dest = new MemoryStream())
                {
                    BitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(srcImage));
                    encoder.Save(dest);

                    renderedGraphic = dest.ToArray();
                }
            }
            else
            {
                // This check raises no notification; with no color selected the method returns
                // false and the form simply stays open.
                if (!this.IsValidTransparentBackground())
                    return false;
            }

            // LabelWidth has a value here because IsValidWidthSpecified passed. Example: width 4,
            // length empty on a continuous label gives SupplyDimension(4m, null); a continuous
            // label with length 0 also passes validation and is stored as 0m.
            var sizeInfo = new SupplyDimension(
                    Convert.ToDecimal(this.LabelWidth.Value),
                    this.LabelLength != null ? Convert.ToDecimal(this.LabelLength.Value) : (decimal?)null
                );

            // With LT9 set, the second argument is the SKU with Constants.LT9Suffix appended,
            // otherwise the plain SKU; the LT9 flag also fills two of the boolean arguments.
            // IsLabelContinues maps to SupplyType.Continuous, otherwise Gap.
            var result = await this._printerManagementService.StoreSupply(
                    new SupplyInfo(
                        this.SKU,
                        this.IsLT9Supply ? this.SKU + Constants.LT9Suffix : this.SKU,
                        null,
                        null,
                        this.SelectedColor,
                        null,
                        null,
                        null,
                        sizeInfo,
                        this.IsLabelContinues ? SupplyType.Continuous : SupplyType.Gap,
                        orientations[0],
                        orientations.Length > 1 ? orientations[1] : (PageOrientation?)null,
                        this.IsLT9Supply,
                        this.IsLT9Supply,
                        false
                    ),
                    renderedGraphic
                );

            return result.IsSuccessful;
        }

        /// <summary>
        /// Rejects a null or empty SKU, then asks the service for an existing supply with this
        /// exact SKU; any non-null result counts as a duplicate. The lookup uses the plain SKU, not
        /// the LT9-suffixed one.
        /// </summary>
        private async Task<bool> CheckSukAsync(string suk)
        {
            if (string.IsNullOrEmpty(suk))
            {
                this._errorNotificationRequest.Raise(new Notification { Title = Properties.Resources.Common_RequestError_FormTitle, Content = Properties.Resources.CreateCustomSupplyView_SUK_ErrorMessage });
                return false;
            }

            var supply = await this._printerManagementService.FindSupplyInfo(suk);
            if (supply != null)
            {
                this._errorNotificationRequest.Raise(new Notification { Title = Properties.Resources.Common_RequestError_FormTitle, Content = Properties.Resources.CreateCustomSupplyView_DuplicateSUK_ErrorMessage });
                return false;
            }

            return true;
        }

        private bool IsValidWidthSpecified()
        {
            // Only null and exactly 0 are rejected; any other value, including a negative one,
            // passes.
            if (this.LabelWidth == null || this.LabelWidth == 0)
            {

                this._errorNotificationRequest.Raise(new Notification { Title = Properties.Resources.Common_RequestError_FormTitle, Content = Properties.Resources.CreateCustomSupplyView_LabelWidth_ErrorMessage });
                return false;
            }

            return true;
        }

        private bool IsValidLengthSpecified()
        {
            // Length is required only for gap labels: a gap label with an empty length fails,
            // while a continuous label with an empty length passes.
            if ((this.LabelLength == null || this.LabelLength == 0) && !this.IsLabelContinues)
            {
                this._errorNotificationRequest.Raise(new Notification { Title = Properties.Resources.Common_RequestError_FormTitle, Content = Properties.Resources.CreateCustomSupplyView_LabelLength_ErrorMessage });
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lazy iterator: each enumeration re-reads the current flags and yields in the same fixed
        /// order.
        /// </summary>
        private IEnumerable<PageOrientation> Orientations
        {
            get
            {
                if (this.CanBeLandscape)
                    yield return PageOrientation.Landscape;

                if (this.CanBePortrait)
                    yield return PageOrientation.Portrait;

                if (this.CanBeInvertedLandscape)
                    yield return PageOrientation.ReverseLandscape;

                if (this.CanBeInvertedPortrait)
                    yield return PageOrientation.ReversePortrait;
            }
        }


        private bool IsValidOrientationSpecified()
        {
            // Passes when at least one of the four orientation flags is set.
            if (!this.CanBeLandscape && !this.CanBePortrait && !this.CanBeInvertedLandscape && !this.CanBeInvertedPortrait)
            {
                this._errorNotificationRequest.Raise(new Notification { Title = Properties.Resources.Common_RequestError_FormTitle, Content = Properties.Resources.CreateCustomSupplyView_Orientation_ErrorMessage });
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks that a path was chosen, then that the file exists at the moment of the check.
        /// </summary>
        private bool IsValidGraphic()
        {
            if (string.IsNullOrEmpty(this._Filename))
            {
                this._errorNotificationRequest.Raise(new Notification { Title = Properties.Resources.Common_RequestError_FormTitle, Content = Properties.Resources.CreateCustomSupplyView_Graphic_ErrorMessage });
                return false;
            }

            if (!File.Exists(this._Filename))
            {
                this._errorNotificationRequest.Raise(new Notification { Title = Properties.Resources.Common_RequestError_FormTitle, Content = Properties.Resources.CreateCustomSupplyView_Graphic_MissingFileMessage });
                return false;
            }

            return true;
        }

        /// <summary>
        /// Consulted only when no background graphic is used.
        /// </summary>
        private bool IsValidTransparentBackground()
        {
            if (this._selectedColor == null)
                return false;

            return true;
        }

        private bool IsValidHexValue(string hexvalue)
        {
            // Accepts '#' followed by exactly six or three hex digits in either case, e.g.
            // "#1A2B3C" or "#abc"; "#12345" and "1A2B3C" are rejected.
            if (string.IsNullOrEmpty(hexvalue) || !Regex.IsMatch(hexvalue, "^[#][0-9a-fA-F]{6}$|^[#][0-9a-fA-F]{3}$"))
            {
                this._errorNotificationRequest.Raise(new Notification { Title = Properties.Resources.Common_RequestError_FormTitle, Content = Properties.Resources.CreateCustomSupplyView_HexColor_ErrorMessage });
                return false;
            }

            return true;
        }

        private void ShowMyHelp()
        {
            // Opens the help topic anchored at the custom-label section.
            this.ShowHelp("Custom_Supply.htm#Creating_custom_guid_labels");
        }
    }
}
