/*
 * Loads printer models, supply categories, supplies, ribbons, symbols, colours and orientations
 * from the main database and a custom supplies store, and keeps each set in a cached task or map
 * so later calls reuse the first load. CheckForPrinters first loads the printer models on a pool
 * thread. Then, on the caller's synchronization context, it matches each print queue's driver name
 * against those models, wraps the matches and publishes an event when the found list changes.
 * Lookups by SKU depend on the categories load having filled the shared SKU map, and the custom
 * "All Supplies" category is appended after the catalogue categories. StoreSupply writes to the
 * custom store, updates the cached category and map, and raises SuppliesChanged.
 */
using IQToolkit;
using TalbeRia.Controls;
using TalbeRia.Infrastructure.DataAccess;
using TalbeRia.Infrastructure.DataAccess.DTO;
using TalbeRia.Infrastructure.Events;
using TalbeRia.Infrastructure.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Prism.Events;
using Prism.Logging;
using Splat;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Printing;
using System.Threading.Tasks;
using System.Windows.Media;

namespace TalbeRia.Infrastructure
{
	/// <summary>
	/// Provides management for printer / supply data.
	/// </summary>
	public class PrinterManagementService : IPrinterManagementService, ISymbolResolver
	{
		/// <summary>
		/// Optional: every log call uses ?., so a null logger just turns logging off.
		/// </summary>
		private ILoggerFacade localLogger;
		private IEventAggregator eventAggregator;


		/// <summary>
		/// Writes indented output, with enums as camel-case strings because of the true argument to
		/// StringEnumConverter.
		/// </summary>
		private JsonSerializer jsonSerializer;
		/// <summary>
		/// Set once by GetPrinterInfo and never cleared, so the printer model table is read once
		/// per service instance.
		/// </summary>
		private Task<IReadOnlyCollection<PrinterInfo>> printerCheckTask;
		/// <summary>
		/// Cached categories load; setting it to null makes the next GetAvailableSupplyCategories
		/// call start a fresh load.
		/// </summary>
		private Task<IReadOnlyCollection<SupplyCategory>> availableSupplyCategoriesTask;
		private Task<IReadOnlyCollection<RibbonInfo>> availableRibbonsTask;
		private Task<IReadOnlyCollection<DatabaseSymbolInfo>> availableSymbolsTask;
		private Task<IDictionary<int, SupplyOrientation>> availableOrientationsTask;

		/// <summary>
		/// The last published printer list; it is null until the first check turns it into an empty
		/// array.
		/// </summary>
		private IReadOnlyCollection<IxtaVexSuitePrinter> availablePrinters;
		/// <summary>
		/// Every printer wrapper built so far, keyed by queue FullName. Entries are only added, so
		/// a queue keeps the same wrapper across checks.
		/// </summary>
		private IDictionary<string, IxtaVexSuitePrinter> expandedAvailablePrinters;

		/// <summary>
		/// Maps each SKU to its supply. It is null until FindSupplyCategories creates it, and where
		/// two supplies share a SKU, the first one added stays.
		/// </summary>
		private Dictionary<string, SupplyInfo> globalAvailableSuppliesMap;
		/// <summary>
		/// Concurrent because graphics are added from thread-pool tasks in FindSupplyGraphic.
		/// </summary>
		private ConcurrentDictionary<int, ImageSource> globalSupplyGraphicMap;
		private SupplyCategory baseSuppliesCategory;
		/// <summary>
		/// Maps driver name to model, case-insensitively; GetPrinterInfo builds it and
		/// FoundPrintersContinuation reads it.
		/// </summary>
		private IDictionary<string, PrinterInfo> availablePrinterMap;
		private IDictionary<int, SupplyColor> availableColorMap;
		private TalbeRiaDb talbeRiaDb;
		private CustomSuppliesDB customDb;
		private PrintServer systemPrintServer;



		public PrinterManagementService(ILoggerFacade logger, IEventAggregator eventAggregator, TalbeRiaDb db, ICustomSuppliesSQLiteManager manager)
		{
			localLogger = logger;
			this.eventAggregator = eventAggregator;
			this.talbeRiaDb = db;
			// customDb stays null when no manager is given.
			this.customDb = manager?.GetContext();

			jsonSerializer = new JsonSerializer
			{
				Formatting = Formatting.Indented
			};

			jsonSerializer.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter(true));

			globalSupplyGraphicMap = new ConcurrentDictionary<int, ImageSource>();
			expandedAvailablePrinters = new Dictionary<string, IxtaVexSuitePrinter>();

			// Opened with enumerate rights only; its queues are listed again on every
			// CheckForPrinters.
			systemPrintServer = new PrintServer(
				PrintSystemDesiredAccess.EnumerateServer
			);
		}


		public event Action<IPrinterManagementService, EntityChange<SupplyInfo>> SuppliesChanged;

		public IReadOnlyCollection<IxtaVexSuitePrinter> AvailablePrinters => availablePrinters;

		private Task<IReadOnlyCollection<PrinterInfo>> GetPrinterInfo()
		{
			// Later calls get the first task, even after it has finished, so printer rows added
			// afterwards are not seen.
			if (printerCheckTask != null)
				return printerCheckTask;

			printerCheckTask = Task.Factory.StartNew<IReadOnlyCollection<PrinterInfo>>(() =>
			{
				localLogger?.Log("Retrieving printer info", Category.Debug, Priority.None);

				var printers = new List<PrinterInfo>();

				try
				{
					PrinterDTO[] printerDTOs;
					PrinterSeriesDTO[] serieses;

					// The context object is the lock shared by all loaders here; both tables are
					// copied to arrays inside the lock so the loop below runs without it.
					lock (talbeRiaDb)
					{
						printerDTOs = talbeRiaDb.Printers.ToArray();
						serieses = talbeRiaDb.PrinterSeries.ToArray();
					}

					foreach (var dto in printerDTOs)
					{
						var localDto = dto;
						// Leaves Series null when no series matches; SingleOrDefault throws on two
						// matches, and the catch below logs that.
						localDto.Series = serieses.SingleOrDefault(c => c.Id == localDto.SeriesID);
						// Series ids of 3 or less get a fixed manufacturer string; others take the
						// series name, or null if no series matched. FoundPrintersContinuation
						// picks the wrapper class from this string.
						printers.Add(new PrinterInfo
						{
							DriverName = localDto.Driver,
							DisplayName = localDto.DisplayName,
							MinPageMediaWidth = Convert.ToDecimal(localDto.MinPageMediaWidth),
							MaxPageMediaWidth = Convert.ToDecimal(localDto.MaxPageMediaWidth),
							MinPageMediaLength = Convert.ToDecimal(localDto.MinPageMediaLength),
							MaxPageMediaLength = Convert.ToDecimal(localDto.MaxPageMediaLength),
							DefaultPageMediaWidth = Convert.ToDecimal(localDto.DefaultPageMediaWidth),
							DefaultPageMediaLength = Convert.ToDecimal(localDto.DefaultPageMediaLength),
							Manufacturer = localDto.SeriesID <= 3 ? "Zebra" : localDto.Series?.Name
						});
					}
				}
				catch (Exception e)
				{
					// On failure, the printers mapped before the error are still used for the map
					// and returned.
					localLogger?.Log($"Error loading printer info from database: {e.ToString()}", Category.Exception, Priority.Medium);
				}

				// ToDictionary throws on a repeated driver name; copying into a case-insensitive
				// dictionary lets queue driver names match regardless of case.
				availablePrinterMap = new Dictionary<string, PrinterInfo>(printers.ToDictionary(c => c.DriverName), StringComparer.InvariantCultureIgnoreCase);

				localLogger?.Log($"Loaded {printers.Count} from database", Category.Debug, Priority.None);
				return printers;
			});

			return printerCheckTask;
		}

		/// <summary>
		/// Ignores its antecedent's result and reads availablePrinterMap instead, which the
		/// antecedent filled before completing.
		/// </summary>
		private IReadOnlyCollection<IxtaVexSuitePrinter> FoundPrintersContinuation(Task<IReadOnlyCollection<PrinterInfo>> runningTask)
		{
			localLogger?.Log("Searching for attached printers", Category.Debug, Priority.None);

			var localPS = new LocalPrintServer();
			var printers = new List<IxtaVexSuitePrinter>();

			foreach (var queue in systemPrintServer.GetPrintQueues())
			{
				IxtaVexSuitePrinter printer;

				// A queue that is already wrapped reuses its wrapper. Otherwise a wrapper is built
				// only when the queue's driver matches a known model; unmatched queues leave
				// printer null (TryGetValue's default) and are skipped.
				if (!expandedAvailablePrinters.TryGetValue(queue.FullName, out printer) && availablePrinterMap.TryGetValue(queue.QueueDriver.Name, out PrinterInfo baseInfo))
					switch (baseInfo.Manufacturer)
					{
						case "Zebra":
							printer = new FentaVelPrinter(baseInfo, queue);
							break;

						case "Brother International":
							printer = new BrotherPrinter(baseInfo, queue);
							break;

						default:
							printer = new GenericPrinter(baseInfo, queue);
							break;
					}

				if (printer != null)
					printers.Add(printer);
			}

			// Queues are kept by FullName, the key the lookup above uses.
			foreach (var printer in printers.Where(c => !expandedAvailablePrinters.ContainsKey(c.FullName)))
			{
				localLogger?.Log($"Adding found printer '{printer.FullName}'", Category.Debug, Priority.None);
				expandedAvailablePrinters.Add(printer.FullName, printer);
			}

			localLogger?.Log("Printer expansion complete", Category.Debug, Priority.None);

			var foundPrinters = printers.AsReadOnly();

			// The first check compares against an empty array, so it publishes only when at least
			// one printer was found.
			if (availablePrinters == null)
				availablePrinters = new IxtaVexSuitePrinter[0];

			// Check if the enumerated sequences are exactly the same.
			if (!foundPrinters.SequenceEqual(availablePrinters))
			{
				// Subscribers get the new list before the field is replaced.
				eventAggregator.GetEvent<AvailablePrintersChanged>().Publish(foundPrinters);
				availablePrinters = foundPrinters;
			}

			return foundPrinters;
		}

		/// <summary>
		/// FromCurrentSynchronizationContext throws when the calling thread has no synchronization
		/// context, so call this from one that has one. The printer fields are then touched only on
		/// that context.
		/// </summary>
		public Task<IReadOnlyCollection<IxtaVexSuitePrinter>> CheckForPrinters()
			=> GetPrinterInfo()
			.ContinueWith(FoundPrintersContinuation, TaskScheduler.FromCurrentSynchronizationContext());


		public Task<IReadOnlyCollection<SupplyCategory>> GetAvailableSupplyCategories()
		{
			// Started once; every caller shares this task until it is cleared.
			if (availableSupplyCategoriesTask == null)
				availableSupplyCategoriesTask = Task.Run(FindSupplyCategories);

			return availableSupplyCategoriesTask;
		}

		/// <summary>
		/// Builds the custom-store category once and caches it. It adds to
		/// globalAvailableSuppliesMap, so FindSupplyCategories must have created that map first.
		/// </summary>
		private async Task<SupplyCategory> GetBaseSuppliesCategory()
		{
			if (baseSuppliesCategory != null)
				return baseSuppliesCategory;

			var colorMap = FindAvailableColors();
			var orientationMap = await GetAvailableSupplyOrientations();
			var sensorTypeMap = GetSupplySensorTypes();

			SupplyDTO[] suppliesDTO;

			// A separate lock object from the main database, because this reads the custom store.
			lock (customDb)
				suppliesDTO = customDb.Supply.ToArray();

			var suppliesInfo = new List<SupplyInfo>();
			var supplyCategory = new SupplyCategory(
				"All Supplies",
				null,
				null,
				suppliesInfo
			);

			foreach (var supplyDto in suppliesDTO)
			{
				// Each map indexer throws KeyNotFoundException for an id the map lacks.
				var bgColor = colorMap[supplyDto.BackgroundColorID];
				// A supply without a sensor type defaults to Gap here; CreateSupplyInfo instead
				// looks up key -1.
				var sensorType = supplyDto.SensorTypeId.HasValue ? sensorTypeMap[supplyDto.SensorTypeId.Value] : SupplyType.Gap;
				var dimensions = new SupplyDimension(Convert.ToDecimal(supplyDto.LabelWidth), supplyDto.LabelLength != null ? new decimal?((decimal)supplyDto.LabelLength.Value) : null);
				// A missing default orientation falls back to id 1.
				var defaultOrientation = orientationMap[supplyDto.DefaultOrientationID ?? 1] as SupplyOrientation;
				var alternateOrientation = supplyDto.AlternateOrientationID == null ? null : orientationMap[supplyDto.AlternateOrientationID.Value] as SupplyOrientation;

				var supplyInfo = new SupplyInfo(
					supplyDto.SKU, supplyDto.DashCSKU, supplyDto.DashSPSKU, supplyDto.DoubleDashSKU,
					bgColor, null, supplyDto.BackgroundGraphicID, null,
					dimensions,
					sensorType,
					defaultOrientation.Orientation, alternateOrientation?.Orientation,
					supplyDto.DashCOption, supplyDto.DashCOnly, supplyDto.DashSPOption
				)
				{
					Category = supplyCategory
				};

				suppliesInfo.Add(supplyInfo);

				// Catalogue supplies are mapped before this runs, so a custom supply with the same
				// SKU does not replace them.
				if (!globalAvailableSuppliesMap.ContainsKey(supplyInfo.SKU))
					globalAvailableSuppliesMap.Add(supplyInfo.SKU, supplyInfo);
			}

			baseSuppliesCategory = supplyCategory;
			return supplyCategory;
		}

		private void GetBaseSuppliesChangeCategory()
			=> availableSupplyCategoriesTask = null;

		/// <summary>
		/// Waits for the categories load, which fills the SKU map, and yields null for an unknown
		/// SKU.
		/// </summary>
		public Task<SupplyInfo> FindSupplyInfo(string sku)
			=> GetAvailableSupplyCategories().ContinueWith((ant) => globalAvailableSuppliesMap.TryGetValue(sku, out SupplyInfo info) ? info : null);

		public Task<IReadOnlyCollection<RibbonInfo>> GetAvailableRibbons()
		{
			if (availableRibbonsTask == null)
				availableRibbonsTask = Task.Run(FindRibbons);

			return availableRibbonsTask;
		}

		public Task<IReadOnlyCollection<DatabaseSymbolInfo>> GetAvailableSymbols()
		{
			if (availableSymbolsTask == null)
				availableSymbolsTask = Task.Factory.StartNew(FindSymbols);

			return availableSymbolsTask;
		}

		/// <summary>
		/// Maps one custom-store row the same way GetBaseSuppliesCategory does but leaves Category
		/// unset. A row with no sensor type looks up key -1.
		/// </summary>
		private SupplyInfo CreateSupplyInfo(SupplyDTO supplyDto, IDictionary<int, SupplyColor> colorMap, IDictionary<int, SupplyType> sensorTypeMap, IDictionary<int, SupplyOrientation> orientationMap)
		{
			var bgColor = colorMap[supplyDto.BackgroundColorID];
			var sensorType = sensorTypeMap[supplyDto.SensorTypeId ?? -1];
			var dimensions = new SupplyDimension(Convert.ToDecimal(supplyDto.LabelWidth), supplyDto.LabelLength != null ? new decimal?((decimal)supplyDto.LabelLength.Value) : null);
			var defaultOrientation = orientationMap[supplyDto.DefaultOrientationID ?? 1] as SupplyOrientation;
			var alternateOrientation = supplyDto.AlternateOrientationID == null ? null : orientationMap[supplyDto.AlternateOrientationID.Value] as SupplyOrientation;

			return new SupplyInfo(
				supplyDto.SKU, supplyDto.DashCSKU, supplyDto.DashSPSKU, supplyDto.DoubleDashSKU,
				bgColor, null, supplyDto.BackgroundGraphicID, null,
				dimensions,
				sensorType,
				defaultOrientation.Orientation, alternateOrientation?.Orientation,
				supplyDto.DashCOption, supplyDto.DashCOnly, supplyDto.DashSPOption
			);
		}

		/// <summary>
		/// Not cached: each call reads the table again. The one-letter Type code selects the
		/// SupplyType, and a code other than C, G or M throws KeyNotFoundException.
		/// </summary>
		public Dictionary<int, SupplyType> GetSupplySensorTypes()
		{
			var sensorTypeMap = new Dictionary<string, SupplyType>()
			{
				["C"] = SupplyType.Continuous,
				["G"] = SupplyType.Gap,
				["M"] = SupplyType.BlackMark
			};

			var sensorTypes = new Dictionary<int, SupplyType>();

			SupplySensorTypeDTO[] sensorTypeDtos;

			lock (talbeRiaDb)
				sensorTypeDtos = talbeRiaDb.SupplySensorTypes.ToArray();

			foreach (var sensorType in sensorTypeDtos)
			{
				var sensorTypeDto = sensorType;
				sensorTypes.Add(sensorTypeDto.Id, sensorTypeMap[sensorTypeDto.Type]);
			}

			return sensorTypes;
		}



		public Task<IDictionary<int, SupplyOrientation>> GetAvailableSupplyOrientations()
		{
			if (availableOrientationsTask == null)
				availableOrientationsTask = Task.Factory.StartNew(FindOrientations);

			return availableOrientationsTask;
		}

		/// <summary>
		/// Loads the colour map when nothing has loaded it yet.
		/// </summary>
		Task<IReadOnlyCollection<SupplyColor>> IPrinterManagementService.GetAvailableColors()
			=> Task.FromResult(FindAvailableColors().Values.ToList().AsReadOnly() as IReadOnlyCollection<SupplyColor>);

		/// <summary>
		/// After the first call, every caller shares the same cached map.
		/// </summary>
		private IDictionary<int, SupplyColor> FindAvailableColors()
		{
			if (availableColorMap != null)
				return availableColorMap;

			var colorMap = new Dictionary<int, SupplyColor>();

			ColorDTO[] colorDtos;

			lock (talbeRiaDb)
				colorDtos = talbeRiaDb.Colors.ToArray();

			foreach (var colorDto in colorDtos)
				colorMap.Add(colorDto.Id, colorDto.ToDomain());

			// Published only once filled, so other threads never see a part of it.
			availableColorMap = colorMap;
			return colorMap;
		}

		/// <summary>
		/// Not cached; FindSupplyCategories calls it once per load.
		/// </summary>
		private IDictionary<int, SupplyOption> FindAvailableSupplyOptions()
		{

			var colorMap = FindAvailableColors();
			var optionsMap = new Dictionary<int, SupplyOption>();


			SupplyOptionDTO[] matcherDtos;

			lock (talbeRiaDb)
				matcherDtos = talbeRiaDb.SupplyOptions.ToArray();

			foreach (var row in matcherDtos)
			{
				// Without a ColorID, the option has no header or footer colour.
				SupplyColor headerFooterColor = row.ColorID.HasValue
						   ? colorMap[row.ColorID.Value]
						   : null;

				optionsMap.Add(
					row.Id, new SupplyOption(
						 row.Id,
						 row.OptionType.Name,
						 row.Name,
						 headerFooterColor,
						 row.HeaderHeight.HasValue ? Convert.ToDecimal(row.HeaderHeight.Value) : new decimal?(),
						 row.FooterHeight.HasValue ? Convert.ToDecimal(row.FooterHeight.Value) : new decimal?()
					 )
				);
			}

			return optionsMap;
		}

		public Task<RibbonInfo> FindRibbonInfo(string sku)
			=> GetAvailableRibbons().ContinueWith((ant) => ant.Result.SingleOrDefault(c => c.SKU == sku));

		public Task<ImageSource> FindSupplyGraphic(int id)
		{
			// A cached graphic returns at once as a completed task.
			if (globalSupplyGraphicMap.TryGetValue(id, out ImageSource graphic))
				return Task.FromResult(graphic);

			return Task.Factory.StartNew(delegate
			{
				localLogger?.Log($"Retrieving graphic {id}", Category.Debug, Priority.None);
				ImageSource returnValue = null;

				try
				{
					SupplyGraphicDTO graphicResult;

					lock (talbeRiaDb)
					{
						// The main database is searched first; the custom store is tried only when
						// the id is not found there.
						graphicResult = talbeRiaDb.SupplyGraphics.GetById(id);

						if (graphicResult == null)
						{
							// Taken while the main lock is held, so the nesting order is always
							// main database, then custom store.
							lock (customDb)
								graphicResult = customDb.SupplyGraphics.GetById(id);
						}
					}

					// An id missing from both stores leaves graphicResult null. The exception is
					// logged, nothing is cached and the task yields null, so a later call tries
					// again.
					returnValue = ResizeImageContinuation(graphicResult.Graphic);
					// If another task cached the same id first, TryAdd keeps that one.
					globalSupplyGraphicMap.TryAdd(id, returnValue);
				}
				catch (Exception e)
				{
					localLogger?.Log($"Error loading supply graphic from database: {e.ToString()}", Category.Exception, Priority.Medium);
				}
				localLogger?.Log($"Graphic retrieved", Category.Debug, Priority.None);

				return returnValue;
			});
		}

		public Task<IDatabaseSymbol> FindSymbolContent(int id)
		{
			// Same lookup as GetSymbolById, returned through the IDatabaseSymbol interface; an
			// unknown id yields null.
			return GetAvailableSymbols().ContinueWith<IDatabaseSymbol>(antc => antc.Result.SingleOrDefault(c => c.Id == id));
		}

		public Task<DatabaseSymbolInfo> GetSymbolById(int id)
			=> GetAvailableSymbols().ContinueWith(antc => antc.Result.SingleOrDefault(c => c.Id == id));

		public Task<SupplyOrientation> GetOrientationById(int id)
			=> GetAvailableSupplyOrientations().ContinueWith(antc => antc.Result[id]);

		public Task<SupplyColor> GetColorById(int id)
		{
			// Once the colours are loaded, this answers synchronously; otherwise it loads them on
			// a pool thread. An unknown id faults the task with KeyNotFoundException.
			return availableColorMap != null
				? Task.FromResult(availableColorMap[id])
				: Task.Factory.StartNew(() => FindAvailableColors()[id]);
		}

		public async Task<EntityChange<SupplyInfo>> StoreSupply(SupplyInfo entity, byte[] supplyGraphic = null)
		{
			var orientations = await GetAvailableSupplyOrientations();
			var sensorTypes = GetSupplySensorTypes();
			// Reverse maps turn the entity's orientation and sensor type back into database ids;
			// ToDictionary throws if two ids share a value.
			var orientationMap = orientations.ToDictionary(c => c.Value.Orientation, c => c.Key);
			var sensorTypeMap = sensorTypes.ToDictionary(c => c.Value, c => c.Key);

			int? supplyGraphicId = null;
			if (supplyGraphic != null)
			{
				// Automatically create a new graphic entity
				lock (customDb)
				{
					// The new id is one past the largest stored id, or 10000 in an empty table;
					// for example, ids 10000 and 10003 give 10004. Choosing and inserting under
					// one lock stops two calls through this service from taking the same id.
					var newKey = customDb.SupplyGraphics.Any() ? customDb.SupplyGraphics.Max(c => c.Id) + 1 : 10000;
					supplyGraphicId = newKey;

					var graphic = new SupplyGraphicDTO(supplyGraphicId.Value, supplyGraphic);
					customDb.SupplyGraphics.Insert(graphic);
				}
			}

			// Widths are stored as float; a null length stays null and the last float field is
			// always null.
			var supplyDto = new SupplyDTO(
				entity.BaseSKU, entity.SKU, entity.DashCSKU, entity.DashSPSKU, entity.DoubleDashSKU, -1,
				null, orientationMap[entity.DefaultOrientation], entity.AlternateOrientation != null ? orientationMap[entity.AlternateOrientation.Value] : new int?(),
				sensorTypeMap[entity.SensorType],
				entity.BackgroundColor.ID, supplyGraphicId,
				null,
				entity.HasDashCOption, entity.IsDashCOnly, entity.HasDashSPOption,
				Convert.ToSingle(entity.Dimensions.Width), entity.Dimensions.Length != null ? new float?(Convert.ToSingle(entity.Dimensions.Length)) : new float?(), new float?()
			);

			lock (customDb)
				customDb.Supply.Insert(supplyDto);

			// Adds to the cached base category directly instead of reloading the categories.
			var category = await GetBaseSuppliesCategory();
			// availableColorMap is filled by the colour loads that GetBaseSuppliesCategory and the
			// categories load perform.
			var newSupplyInfo = CreateSupplyInfo(supplyDto, availableColorMap, sensorTypes, orientations);
			newSupplyInfo.Category = category;
			category.AvailableSupplies.Add(newSupplyInfo);
			globalAvailableSuppliesMap.Add(newSupplyInfo.SKU, newSupplyInfo);

			// The event args are returned as well, so the caller sees the same change the
			// subscribers see.
			var eventArgs = new EntityChange<SupplyInfo>(EntityChangeAction.Add, newSupplyInfo, true);
			SuppliesChanged?.Invoke(this, eventArgs);

			return eventArgs;
		}

		/// <summary>
		/// Runs on a pool thread through GetAvailableSupplyCategories. It rebuilds the SKU map from
		/// scratch, builds one category per catalogue row with its supplies, and then appends the
		/// custom base category.
		/// </summary>
		private async Task<IReadOnlyCollection<SupplyCategory>> FindSupplyCategories()
		{
			var colorMap = FindAvailableColors();
			var supplyOptionMap = FindAvailableSupplyOptions();
			var orientationMap = await GetAvailableSupplyOrientations();
			var sensorTypeMap = GetSupplySensorTypes();

			SupplyCategoryDTO[] supplyCategoryDtos;

			lock (talbeRiaDb)
				supplyCategoryDtos = talbeRiaDb.SupplyCategories.ToArray();

			globalAvailableSuppliesMap = new Dictionary<string, SupplyInfo>();

			var supplyCategories = new List<SupplyCategory>();

			foreach (var supplyCategoryDto_ in supplyCategoryDtos)
			{
				var supplyCategoryDto = supplyCategoryDto_;

				SupplyDTO[] supplyDtos;
				// One query per category, each under the main lock.
				lock (talbeRiaDb)
					supplyDtos = talbeRiaDb.Supply.Where(c => c.CategoryID == supplyCategoryDto.Id).ToArray();

				var supplies = new List<SupplyInfo>();
				foreach (var supplyDto_ in supplyDtos)
				{
					var supplyDto = supplyDto_;
					var overlayColor = supplyDto.HeaderFooterColorID.HasValue
						? colorMap[supplyDto.HeaderFooterColorID.Value]
						: null;

					var option = supplyDto.OptionID.HasValue
						? supplyOptionMap[supplyDto.OptionID.Value]
						: null;

					// Width takes RollWidth, then LabelWidth, then 0. Header and footer heights
					// come from the supply's option, if it has one.
					var dimensions = new SupplyDimension(
						Convert.ToDecimal(supplyDto.RollWidth ?? supplyDto.LabelWidth ?? 0d),
						supplyDto.LabelLength.HasValue ? new decimal?(Convert.ToDecimal(supplyDto.LabelLength.Value)) : null,
						option?.HeaderHeight,
						option?.FooterHeight
					);

					// Category values override the supply's own. For example, a category with
					// SensorTypeID 2 gives every supply in it type 2, whatever the row holds. With
					// neither value set, key -1 is looked up.
					var sensorType = sensorTypeMap[supplyCategoryDto.SensorTypeID ?? supplyDto.SensorTypeId ?? -1];
					var defaultOrientation = orientationMap[supplyCategoryDto.DefaultOrientationID ?? supplyDto.DefaultOrientationID ?? -1];
					// -1 stands for no alternate orientation and skips the lookup.
					var alternateOrientationId = supplyCategoryDto.AlternateOrientationID ?? supplyDto.AlternateOrientationID ?? -1;
					var alternateOrientation = alternateOrientationId != -1 ? orientationMap[alternateOrientationId] : null;

					SupplyColor headerColor = colorMap[supplyDto.BackgroundColorID];

					supplies.Add(
						new SupplyInfo(
							supplyDto.BaseSKU, supplyDto.DashCSKU, supplyDto.DashSPSKU, supplyDto.DoubleDashSKU,
							headerColor, overlayColor, supplyDto.BackgroundGraphicID, option,
							dimensions,
							sensorType,
							defaultOrientation.Orientation,
							alternateOrientation?.Orientation,
							supplyDto.DashCOption, supplyDto.DashCOnly, supplyDto.DashSPOption
						)
					);
				}

				// Null when the category does not set a sensor type, even if its supplies do.
				var categorySensorType = supplyCategoryDto.SensorTypeID != null ? new SupplyType?(sensorTypeMap[supplyCategoryDto.SensorTypeID.Value]) : new SupplyType?();

				var supplyCategory = new SupplyCategory(
							supplyCategoryDto.Name,
							supplyCategoryDto.IconID,
							categorySensorType,
							supplies.AsReadOnly()
					);

				foreach (var info in supplies)
				{
					// Set after construction because the category needs the finished list first.
					info.Category = supplyCategory;

					// When categories share a SKU, the first category read keeps it in the map.
					if (!globalAvailableSuppliesMap.ContainsKey(info.SKU))
						globalAvailableSuppliesMap.Add(info.SKU, info);
				}

				supplyCategories.Add(supplyCategory);
			}


			var category = await GetBaseSuppliesCategory();
			if (category != null)
				supplyCategories.Add(category);

			return supplyCategories.AsReadOnly();
		}

		private IReadOnlyCollection<RibbonInfo> FindRibbons()
		{
			// Runs on a pool thread once, through GetAvailableRibbons.
			localLogger?.Log("Retrieving avaialable ribbons", Category.Debug, Priority.None);

			var colorMap = FindAvailableColors();
			var ribbons = new List<RibbonInfo>();

			try
			{
				RibbonDTO[] ribbonDtos;
				lock (talbeRiaDb)
					ribbonDtos = talbeRiaDb.Ribbon.ToArray();


				foreach (var ribbonDto in ribbonDtos)
				{
					var color = colorMap[ribbonDto.ColorID];

					ribbons.Add(new RibbonInfo(ribbonDto.SKU, color, Convert.ToDecimal(ribbonDto.Width)));
				}
			}
			catch (Exception e)
			{
				// The ribbons read before the error are still returned.
				localLogger?.Log($"Error retrieving ribbon: {e.ToString()}", Category.Exception, Priority.Medium);
			}

			localLogger?.Log($"Retrieved {ribbons.Count} ribbons", Category.Debug, Priority.None);
			return ribbons.AsReadOnly();
		}

		private IReadOnlyCollection<DatabaseSymbolInfo> FindSymbols()
		{
			localLogger?.Log("Retrieving avaialable symbols", Category.Debug, Priority.None);

			var symbols = new List<DatabaseSymbolInfo>();

			try
			{
				SymbolDTO[] symbolDtos;
				lock (talbeRiaDb)
					symbolDtos = talbeRiaDb.Symbols.ToArray();

				foreach (var symbol in symbolDtos)
				{
					// The category name is read through the symbol's Category navigation.
					symbols.Add(DatabaseSymbolInfo.FromDatabase(symbol.Id, symbol.Name, symbol.Category.Name, symbol.Symbol));
				}
			}
			catch (Exception e)
			{
				localLogger?.Log($"Error retrieving symbols: {e.ToString()}", Category.Exception, Priority.Medium);
			}

			localLogger?.Log($"Retrieved {symbols.Count} symbols", Category.Debug, Priority.None);
			return symbols.AsReadOnly();
		}

		private IDictionary<int, SupplyOrientation> FindOrientations()
		{
			localLogger?.Log("Retrieving avaialable orientations", Category.Debug, Priority.None);

			var orientations = new Dictionary<int, SupplyOrientation>();

			try
			{
				SupplyOrientationDTO[] orientationDtos;

				lock (talbeRiaDb)
					orientationDtos = talbeRiaDb.SupplyOrientations.ToArray();

				foreach (var orientation in orientationDtos)
				{
					var supplyOrientation = orientation.ToDomain();
					orientations.Add(orientation.Id, supplyOrientation);
				}
			}
			catch (Exception e)
			{
				// A partial or empty map is returned and cached, and later lookups by id throw
				// KeyNotFoundException.
				localLogger?.Log($"Error retrieving orientations: {e.ToString()}", Category.Exception, Priority.Medium);
			}

			localLogger?.Log($"Retrieved {orientations.Count} orientations", Category.Debug, Priority.None);
			return orientations;
		}

		/// <summary>
		/// Decodes the bytes with Splat's BitmapLoader, passing null for both sizes, and blocks
		/// until it finishes. ToNative converts the result to an ImageSource, and a null result
		/// stays null. Null bytes make MemoryStream throw, which FindSupplyGraphic catches.
		/// </summary>
		private ImageSource ResizeImageContinuation(byte[] thumbData)
		{
			ImageSource thumb = null;

			using (Stream memStream = new MemoryStream(thumbData))
			{
				var waitTask = BitmapLoader.Current.Load(memStream, default(float?), default(float?));

				waitTask.Wait();
				thumb = waitTask.Result?.ToNative();
			}

			return thumb;
		}
	}
}
