/*
 * Holds the selection state for choosing a print supply and a ribbon, and keeps its dependent
 * lists consistent as selections change. Selecting a category rebuilds the size list and picks a
 * size. The size then rebuilds the option list and picks an option, and each of these changes
 * queues one deferred lookup that filters the category's supplies into AvailableSupply. Picking a
 * supply then loads its icon and orientations. Initialize must run first to load categories and
 * ribbons; InitializeFromSupply and the service's added-supply notification replay this chain and
 * wait for the lookup before selecting a supply.
 */
using TalbeRia.Infrastructure.Model;
using TalbeRia.Shared;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;

namespace TalbeRia.Infrastructure
{
	public class SupplyBrowser : BindableBase
	{
		private IPrinterManagementService _printerManagementService;
		private IEnumerable<SupplyCategory> _supplyCategories;
		private IEnumerable<RibbonInfo> _ribbons;
		private IEnumerable<SupplyInfo> _availableSupply;
		private IEnumerable<SupplyDimension> _availableSizes;
		private IEnumerable<SupplyOption> _availableOptions;
		private ImageSource _supplyIcon;
		private SupplyCategory _selectedSupplyCategory;
		private SupplyDimension _selectedSize;
		private SupplyOption _selectedOption;
		private SupplyInfo _selectedSupply;
		private RibbonInfo _selectedRibbon;
		private PageOrientation _selectedOrientation;
		private bool _selectedSupplyCategoryHasOptions;
		private IEnumerable<PageOrientation> _availableOrientations;

		/// <summary>
		/// Set while a lookup is queued on the synchronization context and cleared when it runs, so
		/// several selection changes in one pass produce a single lookup; _pendingLookupTask is
		/// that queued work.
		/// </summary>
		private bool _isLookupLocked = false;
		private Task _pendingLookupTask;

        public SupplyBrowser(IEventAggregator eventAggregator, IPrinterManagementService printerManagementService)
		{
			_printerManagementService = printerManagementService;
			// Supply additions reported by the service re-run the whole selection through
			// OnSuppliesChanged.
			_printerManagementService.SuppliesChanged += OnSuppliesChanged;
		}

		public IEnumerable<SupplyCategory> SupplyCategories
		{
			get { return _supplyCategories; }
			private set
			{
				// SetProperty returns true only on a real change, and the first category is chosen
				// only when none is selected, so a reload keeps the current category.
				if (SetProperty(ref _supplyCategories, value, nameof(SupplyCategories)) &&
					(SelectedSupplyCategory == null))
				{
					SelectedSupplyCategory = _supplyCategories?.FirstOrDefault();
				}
			}
		}

		public IEnumerable<RibbonInfo> Ribbons
		{
			get { return _ribbons; }
			private set { SetProperty(ref _ribbons, value, nameof(Ribbons)); }
		}

		public IEnumerable<SupplyInfo> AvailableSupply
		{
			get { return _availableSupply; }
			private set { SetProperty(ref _availableSupply, value, nameof(AvailableSupply)); }
		}

		public IEnumerable<SupplyDimension> AvailableSizes
		{
			get { return _availableSizes; }
			private set { SetProperty(ref _availableSizes, value, nameof(AvailableSizes)); }
		}

		public IEnumerable<SupplyOption> AvailableOptions
		{
			get { return _availableOptions; }
			private set { SetProperty(ref _availableOptions, value, nameof(AvailableOptions)); }
		}

		public ImageSource SupplyIcon
		{
			get { return _supplyIcon; }
			private set { SetProperty(ref _supplyIcon, value, nameof(SupplyIcon)); }
		}

		public SupplyCategory SelectedSupplyCategory
		{
			get { return _selectedSupplyCategory; }
			set
			{
				// Captured before the change so that a size of the same width can be looked for in
				// the new category's list.
				var oldSize = _selectedSize;

				SetProperty(ref _selectedSupplyCategory, value, nameof(SelectedSupplyCategory));

				if (_selectedSupplyCategory == null)
				{
					return;
				}

				//	Update the available list of dimensions from the list of supply.
				AvailableSizes = _selectedSupplyCategory.AvailableSupplies
					.Select(c => c.Dimensions)
					.Distinct()
					.OrderBy(c => c.Width)
					.ThenBy(c => c.Length)
					.ToArray();

				//	Check to see if our new selection can still apply due to this change in size list.
				if (_selectedSize == null || !AvailableSizes.Contains(_selectedSize))
				{
					//	Try to find a similar size through searching for a matching width.
					if (oldSize != null)
					{
						// Sizes are sorted by width and then length, so this takes the shortest
						// length of the old width; for example, old 4x6 against a new list 4x4,
						// 4x8, 6x6 gives 4x4. When no width matches, this assigns null, which is
						// handled below.
						SelectedSize = _availableSizes.Where(c => c.Width == oldSize.Width).FirstOrDefault();
					}

					//	Select the first item if we did not find a similar size.
					if (_selectedSize == null)
					{
						// Initialize lists only categories with supplies, so there is a first
						// size.
						SelectedSize = _availableSizes.First();
					}
				}
				else
				{
					//	Force an update of available options.
					UpdateAvailableOptions();
				}

				RaisePropertyChanged(nameof(SelectedSupplyCategoryHasOptions));

				SetLookupToken();
			}
		}

		public SupplyOption SelectedOption
		{
			get { return _selectedOption; }
			set
			{
				SetProperty(ref _selectedOption, value, nameof(SelectedOption));

				SetLookupToken();
			}
		}

		public SupplyDimension SelectedSize
		{
			get { return _selectedSize; }
			set
			{
				SetProperty(ref _selectedSize, value, nameof(SelectedSize));

				RaisePropertyChanged(nameof(CanProvideCustomLength));

				// This runs even when the size is null; rebuilding the options afterwards may
				// replace SelectedOption, which queues its own lookup.
				SetLookupToken();

				UpdateAvailableOptions();
			}
		}

		public SupplyInfo SelectedSupply
		{
			get { return _selectedSupply; }
			set
			{
				// The rest runs only on a real change. The list holds the default orientation plus
				// any alternate, sorted by enum value, and the default becomes the selection.
				if (SetProperty(ref _selectedSupply, value, nameof(SelectedSupply)))
				{
					UpdateCurrentIcon();

					//	Set the available supported orientations.
					var orientations = new List<PageOrientation>(2);
					orientations.Add(_selectedSupply.DefaultOrientation);

					if (_selectedSupply.AlternateOrientation.HasValue)
					{
						orientations.Add(_selectedSupply.AlternateOrientation.Value);
					}

					orientations.Sort();

					AvailableOrientations = orientations;

					SelectedOrientation = _selectedSupply.DefaultOrientation;
				}
			}
		}

		public RibbonInfo SelectedRibbon
		{
			get { return _selectedRibbon; }
			set { SetProperty(ref _selectedRibbon, value, nameof(SelectedRibbon)); }
		}

		public PageOrientation SelectedOrientation
		{
			get { return _selectedOrientation; }
			set { SetProperty(ref _selectedOrientation, value, nameof(SelectedOrientation)); }
		}

		public bool SelectedSupplyCategoryHasOptions
		{
			get { return _selectedSupplyCategoryHasOptions; }
			private set { SetProperty(ref _selectedSupplyCategoryHasOptions, value, nameof(SelectedSupplyCategoryHasOptions)); }
		}

		public IEnumerable<PageOrientation> AvailableOrientations
		{
			get { return _availableOrientations; }
			private set { SetProperty(ref _availableOrientations, value, nameof(AvailableOrientations)); }
		}

		public bool CanProvideCustomLength
		{
			get
			{
				// True when there is no selected size or the selected size reports no Length.
				return _selectedSize?.Length == null;
			}
		}

		public async Task Initialize()
		{
			// Categories are loaded before ribbons; the category setter triggers the size, option
			// and lookup chain. An empty category (no custom supply yet) has no size to offer.
			SupplyCategories = (await _printerManagementService.GetAvailableSupplyCategories())
				.Where(c => c.AvailableSupplies.Any())
				.OrderBy(c => c.Name)
				.ToArray();

			// Keeps one ribbon per colour (the first of each group), ordered by colour ID; the
			// black one is preselected, or null if no ribbon's colour has that name.
			Ribbons = (await _printerManagementService.GetAvailableRibbons())
				.GroupBy(c => c.Color)
				.Select(c => c.First())
				.OrderBy(c => c.Color.ID)
				.ToArray();

			SelectedRibbon = _ribbons.FirstOrDefault(c => c.Color.Name == "Black");
		}

		/// <summary>
		///	Configures the supply browser to display the specified supply instance.
		/// </summary>
		public async Task InitializeFromSupply(SupplyInfo supply)
		{
			await Initialize();

			SelectedSupplyCategory = supply.Category;
			// The option is set before the size because the size setter rebuilds the options and
			// keeps this one only if it is offered for that size, otherwise picking the first.
			SelectedOption = supply.Option;
			SelectedSize = supply.Dimensions;

			//	Wait for our queued lookup task to be executed before selecting the right supply.
			await _pendingLookupTask;

			// By this point AvailableSupply reflects the category, size and option set above, so
			// the supply can be matched against it.
			SelectedSupply = supply;
		}

		private void SetLookupToken()
		{
			if (_isLookupLocked)
			{
				//	A lookup is already queued.
				return;
			}

			// Scheduling on the current synchronization context defers the lookup until the caller
			// yields, after all cascading setters have run.
			// TaskScheduler.FromCurrentSynchronizationContext throws when the calling thread has
			// no synchronization context.
			_pendingLookupTask = Task.Factory.StartNew(
				OnUpdateAvailableSuppliesTimerElapsed,
				CancellationToken.None,
				TaskCreationOptions.None,
				TaskScheduler.FromCurrentSynchronizationContext());

			_isLookupLocked = true;
		}

		private void UpdateAvailableOptions()
		{
			// Null only when there is no category or it has no supply list; otherwise holds the
			// distinct non-null options among supplies of the selected size.
			var options = _selectedSupplyCategory?.AvailableSupplies?
				.Where(c => c.Option != null)
				.Where(c => c.Dimensions.Equals(_selectedSize))
				.Select(c => c.Option)
				.Distinct();

			if (options == null)
			{
				AvailableOptions = null;
				SelectedSupplyCategoryHasOptions = false;
				return;
			}

			// All is also true for an empty sequence, which then passes through as an empty
			// ordered list.
			if (options.All(c => c.OptionType == "OPTION_TYPE"))
			{
				options = options.OrderBy(c => c.Color.ID);

				if (options.Any())
				{
					// Moves the leading run of options whose ID is 50 or 51 to the front in
					// reverse order, ahead of the rest. For IDs ordered as 50, 51, 7 the result is
					// 51, 50, 7. RemoveRange works because that run is a prefix, and Union also
					// drops duplicates.
					var blackOpaqueFirstFour = options.TakeWhile(
						o => o.ID == 50 || o.ID == 51).Reverse();

					var tintFirstTwo = options.ToList();
					tintFirstTwo.RemoveRange(0, blackOpaqueFirstFour.Count());

					options = blackOpaqueFirstFour.Union(tintFirstTwo);
				}

			}
			else
			{
				options = options.OrderBy(c => c.Name);
			}

			AvailableOptions = options.ToArray();
			SelectedSupplyCategoryHasOptions = AvailableOptions.Any();

			// Keeps the current option if it is still offered, otherwise selects the first or
			// null; the assignment queues a lookup.
			if (SelectedOption == null || !AvailableOptions.Contains(SelectedOption))
			{
				SelectedOption = AvailableOptions.FirstOrDefault();
			}
		}

		private void UpdateAvailableSupply()
		{
			if (_selectedSupplyCategory == null || _selectedSize == null)
			{
				return;
			}

			// A null SelectedOption matches supplies of any option.
			AvailableSupply = _selectedSupplyCategory.AvailableSupplies
				.Where(
					a => a.Dimensions.Equals(_selectedSize) &&
                    (SelectedOption == null || a.Option == SelectedOption)).ToArray();
		}

		/// <summary>
		///	Updates the cached supply icon.
		/// </summary>
		private void UpdateCurrentIcon()
		{
			// The category icon takes precedence over the supply's own background graphic.
			var graphicID = _selectedSupplyCategory.IconID ?? _selectedSupply.BackgroundGraphicID;

			if (graphicID != null)
			{
				// The icon is assigned in a continuation when the graphic lookup completes, not
				// before this method returns.
				_printerManagementService.FindSupplyGraphic(graphicID.Value)
					.ContinueWith(a => SupplyIcon = a.Result);
			}
			else
			{
				SupplyIcon = null;
			}
		}

		private async void OnSuppliesChanged(IPrinterManagementService printerManagementService, EntityChange<SupplyInfo> entityChange)
		{
			// Only additions are handled; the selection chain is replayed so that the new supply
			// ends up selected.
			if (entityChange.Action == EntityChangeAction.Added)
			{
				//	New supply was added to the supply database. Run through our selection process again.
				await InitializeFromSupply(entityChange.Entity);
			}
		}

		private void OnUpdateAvailableSuppliesTimerElapsed()
		{
			UpdateAvailableSupply();
			// Cleared after the refresh so that the next selection change queues a fresh lookup.
			_isLookupLocked = false;
		}
	}
}
