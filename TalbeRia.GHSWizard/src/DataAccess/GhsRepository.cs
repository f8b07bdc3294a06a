/*
 * Loads GHS reference data (languages, supplies, pictograms, hazard and precautionary statements,
 * hazard categories) and suppliers and products from two data contexts into in-memory caches, and
 * writes user-made products and suppliers back to the My Chemicals context. Ids of 10000 and above
 * are routed to My Chemicals and lower ids to the GHS context; the write paths only ever touch My
 * Chemicals. Each loader returns its cache once filled, otherwise runs on the thread pool with the
 * English culture, reads rows under a lock on the context, maps them to view models and stores the
 * list. Hazard categories and products are assembled from the pictogram, statement and supplier
 * loaders. Store and delete calls report their outcome through ProductsChanged and
 * SuppliersChanged, raised on the synchronization context of the calling thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Globalization;
using System.Threading;

using IQToolkit;
using TalbeRia.GHSWizard.DataAccess.Entities;
using viewModels = TalbeRia.GHSWizard.Models;
using TalbeRia.Infrastructure;
using TalbeRia.Infrastructure.Model;
using TalbeRia.Core.Diagrams.Collections;

namespace TalbeRia.GHSWizard.DataAccess
{
    public class GhsRepository : IGhsRepository
    {
        #region - Fields -

        /// <summary>
        /// Code that GetLanguages looks up to set the shared Language.Default, which the statement,
        /// category and product loaders then pass to SetCurrentLanguage.
        /// </summary>
        static readonly string DefaultLanguageCode = "EN";
        /// <summary>
        /// Applied as both culture and UI culture at the start of every worker-thread body, so
        /// formatting and resource lookups there do not depend on the thread-pool thread's
        /// settings.
        /// </summary>
        static readonly CultureInfo DefaultCulture = new CultureInfo("en");

        /// <summary>
        /// Both contexts are also used as lock objects; each read of a context happens inside lock
        /// on that same instance.
        /// </summary>
        GhsDb ghsDb;
        MyChemicalsDb myChemicalsDb;
        IPrinterManagementService printerManagementService;
        IGhsLocalizationProvider localizationProvider;

        /// <summary>
        /// Each cache below stays null until its loader first runs; a non-null value is returned as
        /// is on every later call, with no reload.
        /// </summary>
        List<viewModels.Language> languages;
        List<viewModels.GhsSupply> ghsSupplies;
        List<viewModels.Pictogram> pictograms;
        List<viewModels.HazardStatement> hazardStatements;
        List<viewModels.PrecautionaryStatement> precautionaryStatements;
        List<viewModels.HazardCategory> hazardCategories;
        /// <summary>
        /// Created in the constructor as a ConcurrentDictionary, so it can be read and written from
        /// several worker tasks; unlike the other caches it is filled one product at a time.
        /// </summary>
        IDictionary<int, viewModels.Product> products;
        /// <summary>
        /// Built as a plain dictionary by GetSuppliers; InsertSupplier, StoreSupplier,
        /// DeleteSupplier and the product search index into it, so they rely on GetSuppliers having
        /// run first.
        /// </summary>
        IDictionary<int, viewModels.Supplier> suppliers;

        #endregion

        #region -- c'tor --

        public GhsRepository(
            GhsDb ghsDb,
            IMyChemicalsManager myChemicalsManager,
            IPrinterManagementService printerManagementService,
            IGhsLocalizationProvider localizationProvider)
        {
            this.ghsDb = ghsDb;
            // The My Chemicals context is obtained once here and kept for the repository's
            // lifetime.
            this.myChemicalsDb = myChemicalsManager.GetContext();
            this.printerManagementService = printerManagementService;
            this.localizationProvider = localizationProvider;

            this.products = new ConcurrentDictionary<int, viewModels.Product>();
        }
        #endregion

        #region - Events -
        public event Action<IGhsRepository, EntityChange<viewModels.Product>> ProductsChanged;
        public event Action<IGhsRepository, EntityChange<viewModels.Supplier>> SuppliersChanged;
        #endregion

        #region - Methods & event handlers -

        /// <summary>
        /// Merges the suppliers of both contexts into one dictionary keyed by Id and caches it.
        /// </summary>
        public Task<IReadOnlyCollection<viewModels.Supplier>> GetSuppliers()
        {
            if (suppliers != null)
            {
                return Task.FromResult<IReadOnlyCollection<viewModels.Supplier>>(suppliers.Values.ToReadOnly());
            }
            else
            {
                return Task.Run(() =>
                {
                    // Task.Run lands on a pool thread, so the culture has to be set inside the
                    // body rather than by the caller.
                    Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = DefaultCulture;

                    List<viewModels.Supplier> result = new List<viewModels.Supplier>();

                    lock (ghsDb)
                        /* all suppliers from the GHSData db should be on the list */
                        result.AddRange(ghsDb.Suppliers.Select(s => s.ToDomain()));

                    lock (myChemicalsDb)
                        /* then add the suppliers that can be found in the MyChemicals db */
                        result.AddRange(myChemicalsDb.Suppliers.Select(s => s.ToDomain()));

                    // ToDictionary throws if two suppliers share an Id, so GHS ids and My
                    // Chemicals ids must not overlap; the 10000 start used by InsertSupplier keeps
                    // new ones apart from the GHS range.
                    suppliers = result.ToDictionary(s => s.Id);
                    return suppliers.Values.ToReadOnly();
                });
            }
        }
        /// <summary>
        /// Besides caching the languages, this sets the shared Language.Default that the other
        /// loaders use, so it has to complete before they run.
        /// </summary>
        public Task<IReadOnlyCollection<viewModels.Language>> GetLanguages()
        {
            if (languages != null)
            {
                return Task.FromResult<IReadOnlyCollection<viewModels.Language>>(languages);
            }
            else 
            {
                return Task.Run(() =>
                {
                    Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = DefaultCulture;

                    lock (ghsDb)
                        languages = ghsDb.Languages.Select(l => l.ToDomain()).ToList();

                    // Single throws unless exactly one loaded language has the code EN.
                    viewModels.Language.Default = languages.Single(l => l.Code == DefaultLanguageCode);
                    return (IReadOnlyCollection<viewModels.Language>)languages;
                });
            }
        }
        /// <summary>
        /// Builds the supply list by pairing each supply-template row with its template and with
        /// orientation and supply details fetched from the printer management service.
        /// </summary>
        public Task<IReadOnlyCollection<viewModels.GhsSupply>> GetSupply()
        {
            if (ghsSupplies != null)
            {
                return Task.FromResult<IReadOnlyCollection<viewModels.GhsSupply>>(ghsSupplies);
            }
            else
            {
                return Task.Run(async () =>
                {
                    Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = DefaultCulture;

                    IDictionary<int, viewModels.GhsTemplate> templates;
                    // Templates are read into a dictionary first so each supply row can find its
                    // template by id without another query.
                    lock (ghsDb)
                        templates = ghsDb.GhsTemplates.Select(t => t.ToDomain()).ToDictionary(t => t.Id);

                    var loadedSupplies = new List<viewModels.GhsSupply>();
                    List<GhsSupplyTemplateDTO> templateSupplies;
                    // The rows are copied to a list inside the lock so the awaits below happen
                    // with no lock held; an await cannot appear inside a lock block.
                    lock (ghsDb)
                        templateSupplies = ghsDb.GhsSupplyTemplates.ToList();

                    foreach (var item in templateSupplies)
                    {
                        var supply = item.ToDomain();

                        if (templates.TryGetValue(item.TemplateId, out viewModels.GhsTemplate tmpl))
                        {
                            supply.Template = tmpl;
                        }

                        // The two service calls are awaited one supply at a time, so loading takes
                        // one orientation and one supply lookup per row in sequence.
                        var job = await printerManagementService.GetOrientationById(item.SupplyOrientationId);
                        supply.Orientation = job;

                        #region - Supply data -

                        var info = await printerManagementService.FindSupplyInfo(item.SupplySKU);
                        supply.Supply = info;

                        loadedSupplies.Add(supply);

                        #endregion
                    }

                    ghsSupplies = loadedSupplies;
                    return (IReadOnlyCollection<viewModels.GhsSupply>)ghsSupplies;
                });
            }
        }
        /// <summary>
        /// Maps each pictogram row and attaches the symbol returned by the printer management
        /// service for its SymbolId.
        /// </summary>
        public Task<IReadOnlyCollection<viewModels.Pictogram>> GetPictograms()
        {
            if (pictograms != null)
            {
                return Task.FromResult<IReadOnlyCollection<viewModels.Pictogram>>(pictograms);
            }
            else
            {
                return Task.Run(async () =>
                {
                    Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = DefaultCulture;

                    PictogramDTO[] pictogramsArr;
                    lock (ghsDb)
                        pictogramsArr = ghsDb.Pictograms.ToArray();

                    var loadedPictograms = new List<viewModels.Pictogram>();

                    foreach (var item in pictogramsArr)
                    {
                        var model = item.ToDomain();
                        // pic and model refer to the same object, so setting Symbol through pic
                        // changes the instance that is added to the list; nulling the locals
                        // afterwards only drops the local references.
                        var pic = model;

                        var symbol = await printerManagementService.GetSymbolById(item.SymbolId);
                        pic.Symbol = symbol;
                        pic = null;
                        
                        loadedPictograms.Add(model);
                        model = null;
                    }

                    pictograms = loadedPictograms;
                    return (IReadOnlyCollection<viewModels.Pictogram>)pictograms;
                });

            }
        }
        /// <summary>
        /// Both statement loaders copy the rows to an array under the lock, then map them outside
        /// it through the matching Wrap overload, chosen by the element type of the array.
        /// </summary>
        public Task<IReadOnlyCollection<viewModels.HazardStatement>> GetHazardStatements()
        {
            if (hazardStatements != null)
            {
                return Task.FromResult<IReadOnlyCollection<viewModels.HazardStatement>>(hazardStatements);
            }
            else
            {
                return Task.Run(() =>
                {
                    Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = DefaultCulture;

                    HazardStatementDTO[] list = null;
                    lock (ghsDb)
                        list = ghsDb.HazardStatements.ToArray();

                    hazardStatements = list.Select(Wrap).ToList();
                    return (IReadOnlyCollection<viewModels.HazardStatement>)hazardStatements;
                });
            }

        }
        public Task<IReadOnlyCollection<viewModels.PrecautionaryStatement>> GetPrecautionaryStatements()
        {
            if (precautionaryStatements != null)
            {
                return Task.FromResult<IReadOnlyCollection<viewModels.PrecautionaryStatement>>(precautionaryStatements);
            }
            else
            {
                return Task.Run(() =>
                {
                    Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = DefaultCulture;

                    PrecautionaryStatementDTO[] list = null;
                    lock (ghsDb)
                        list = ghsDb.PrecautionaryStatements.ToArray();

                    precautionaryStatements = list.Select(Wrap).ToList();
                    return (IReadOnlyCollection<viewModels.PrecautionaryStatement>)precautionaryStatements;
                });
            }
        }
        /// <summary>
        /// Builds each hazard category with its class, optional signal word, optional hazard
        /// statement and the pictograms linked to it, then switches it to the default language.
        /// </summary>
        public Task<IReadOnlyCollection<viewModels.HazardCategory>> GetHazardCategories()
        {
            if (hazardCategories != null)
            {
                return Task.FromResult<IReadOnlyCollection<viewModels.HazardCategory>>(hazardCategories);
            }
            else
            {
                return Task.Run(async () =>
                {
                    Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = DefaultCulture;

                    IDictionary<int, viewModels.HazardClass> hazardClasses = null;
                    IDictionary<int, viewModels.SignalWord> signalWords = null;
                    IDictionary<int, ISet<int>> hazardCategorySymbols = null;
                    List<HazardCategoryDTO> cats;

                    // Classes, signal words, categories and the category-to-symbol links are all
                    // read in one lock so they come from the same moment of the context;
                    // everything after the lock works on these copies.
                    lock (ghsDb)
                    {
                        /* Hazard Classes */
                        hazardClasses = ghsDb.HazardClasses.ToArray()
                            /* create from the Database Entity */
                            .Select(c =>
                            {
                                var cat = c.ToDomain();
                                cat.LocalizationProvider = localizationProvider;
                                return cat;
                            })
                            .ToDictionary(c => c.ID);

                        signalWords = ghsDb.SignalWords.ToArray()
                            /* create from the Database Entity */
                            .Select(c =>
                            {
                                var cat = c.ToDomain();
                                cat.LocalizationProvider = localizationProvider;
                                return cat;
                            })
                            .ToDictionary(w => w.ID);

                        cats = ghsDb.HazardCategories.ToList();

                        /* Hazard Categories */
                        hazardCategorySymbols = new Dictionary<int, ISet<int>>();
                        // Groups the link rows into a set of symbol ids per category; for example
                        // rows (5,1), (5,3) and (7,1) give {5: {1, 3}, 7: {1}}, and a repeated row
                        // adds nothing because the sets ignore duplicates.
                        foreach (var item in ghsDb.HazardCategorySymbols)
                        {
                            if (!hazardCategorySymbols.TryGetValue(item.HazardCategoryId, out ISet<int> symbolIds))
                            {
                                symbolIds = new HashSet<int>();
                                hazardCategorySymbols.Add(item.HazardCategoryId, symbolIds);
                            }
                            symbolIds.Add(item.HazardSymbolId);
                        }
                    }

                    // Both awaits reuse the caches when filled, otherwise load them here, so
                    // categories always rest on the same pictogram and statement objects that
                    // other callers receive.
                    var pictograms = await GetPictograms();

                    var statements = await GetHazardStatements();

                    var loadedCategories = new List<viewModels.HazardCategory>();

                    foreach (var cat in cats)
                    {
                        var model = cat.ToDomain();

                        model.LocalizationProvider = localizationProvider;
                        // The indexer throws KeyNotFoundException if a category names a class id
                        // that was not loaded; the signal-word lookup below behaves the same way.
                        model.HazardClass = hazardClasses[cat.HazardClassId];

                        if (cat.SignalWordId.HasValue)
                        {
                            model.SignalWord = signalWords[cat.SignalWordId.Value];
                        }

                        if (cat.HazardStatementId.HasValue)
                        {
                            // SingleOrDefault leaves HazardStatement null when no statement
                            // matches and throws if more than one has that id.
                            model.HazardStatement = statements.SingleOrDefault(s => s.HazardStatementID == cat.HazardStatementId);
                        }

                        // Pictograms are matched by their Id against the symbol ids linked to the
                        // category; a category with no link rows keeps an empty Pictograms
                        // collection.
                        if (hazardCategorySymbols.TryGetValue(cat.Id, out ISet<int> symbols))
                            foreach (var pictogram in pictograms.Where(p => symbols.Contains(p.Id)))
                            {
                                model.Pictograms.Add(pictogram);
                            }

                        await model.SetCurrentLanguage(viewModels.Language.Default);
                        loadedCategories.Add(model);
                        model = null;
                    }

                    hazardCategories = loadedCategories;
                    return (IReadOnlyCollection<viewModels.HazardCategory>)hazardCategories;
                });
            }
        }

        /// <summary>
        /// Returns a cached product after resetting its language, or assembles it from the context
        /// its id belongs to and caches it.
        /// </summary>
        public Task<viewModels.Product> GetProductById(int id)
        {
            viewModels.Product product;
            if (products.TryGetValue(id, out product))
            {
                // The cached instance is shared, so every hit switches it back to the default
                // language before handing it out; ContinueWith then yields the same object.
                return product.SetCurrentLanguage(viewModels.Language.Default).ContinueWith(_ => product);
            }
            else
            {
                return Task.Run(async () =>
                {
                    // The id picks the context, for example 10003 reads My Chemicals and 42 reads
                    // the GHS data; the lock below is taken on that context.
                    Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = DefaultCulture;

                    /* retrieve the suitable context to search */
                    IProductDb db = id >= 10000 ? (IProductDb)myChemicalsDb : ghsDb;

                    ProductDTO dataItem;
                    HashSet<int> productHazardStatements;
                    HashSet<int> productPrecautionaryStatements;
                    HashSet<int> productHazardCategories;

                    lock (db)
                    {
                        // GetProductDataItem locks the same context again; Monitor locks are
                        // reentrant, so the nested lock on the same thread does not block.
                        dataItem = GetProductDataItem(id);

                        // Only the linked ids are collected under the lock; the statement and
                        // category objects are taken from the shared caches after it is released.
                        productHazardStatements = new HashSet<int>(db.ProductHazardStatements.Where(p => p.ProductID == dataItem.Id)
                                                       .Select(p => p.HazardStatementID));

                        productPrecautionaryStatements = new HashSet<int>(db.ProductPrecautionaryStatements.Where(p => p.ProductID == dataItem.Id)
                                                       .Select(p => p.PrecautionaryStatementID));

                        productHazardCategories = new HashSet<int>(db.ProductHazardCategories.Where(p => p.ProductID == dataItem.Id)
                                                       .Select(p => p.HazardCategoryID));
                    }

                    product = dataItem.ToDomain();
                    product.LocalizationProvider = localizationProvider;

                    if (dataItem.SupplierId != null)
                    {
                        // Loads the supplier cache if needed so the lookup below can run; a
                        // SupplierId with no loaded supplier leaves Supplier unset.
                        await GetSuppliers();
                        if (suppliers.TryGetValue(dataItem.SupplierId.Value, out viewModels.Supplier supplier))
                        {
                            product.Supplier = supplier;
                        }
                    }

                    product.HazardStatements.AddRange((await GetHazardStatements())
                        .Where(p => productHazardStatements.Contains(p.HazardStatementID)));

                    // Each matching precautionary statement is wrapped in a new
                    // ProductPrecautionaryStatement bound to this product, unlike hazard
                    // statements and categories, which are added as the shared cached objects.
                    product.PrecautionaryStatements.AddRange((await GetPrecautionaryStatements())
                        .Where(p => productPrecautionaryStatements.Contains(p.PrecautionaryStatementID))
                        .Select(p => new viewModels.ProductPrecautionaryStatement(product, p) { LocalizationProvider = localizationProvider }));

                    product.HazardCategories.AddRange((await GetHazardCategories())
                        .Where(p => productHazardCategories.Contains(p.ID)));

                    // Set after all collections are filled, so the language switch reaches the
                    // statements and categories just added.
                    await product.SetCurrentLanguage(viewModels.Language.Default);

                    // Two callers can miss the cache together and both load the product; the
                    // later one replaces the earlier in the cache.
                    products[id] = product;

                    return product;
                });
            }

        }
        /// <summary>
        /// Searches the products of both contexts by substring of CAS number, name or identifier
        /// and reports each hit with its supplier's name.
        /// </summary>
        public Task<IReadOnlyCollection<FoundProduct>> FindProducts(string text)
        {
            // A null search text is replaced by the empty string, so the query never receives
            // null.
            text = text ?? string.Empty;
            return Task.Run(async () =>
            {
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = DefaultCulture;

                // Fills the supplier cache first, because the private FindProducts reads it to
                // resolve supplier names.
                await GetSuppliers();

                var founded = new List<FoundProduct>();

                // The private FindProducts is a lazy iterator; AddRange runs it to the end inside
                // the lock, so the query executes while the context is held. My Chemicals hits
                // come before GHS hits in the result.
                lock (myChemicalsDb)
                    founded.AddRange(FindProducts(myChemicalsDb, text));

                lock (ghsDb)
                    founded.AddRange(FindProducts(ghsDb, text));

                return (IReadOnlyCollection<FoundProduct>)founded.AsReadOnly();
            });
        }

        /// <summary>
        /// Yields a FoundProduct per matching row; the supplier name stays null when the row has no
        /// SupplierId or the supplier is not in the cache.
        /// </summary>
        private IEnumerable<FoundProduct> FindProducts(IProductDb db, string term)
        {
            foreach (var row in db.Products.Where(p => p.CASNumber.Contains(term)
                                                    || p.Name.Contains(term)
                                                    || p.Identifier.Contains(term)))
            {
                string supplierName = null;
                if (row.SupplierId != null)
                {
                    if (suppliers.TryGetValue(row.SupplierId.Value, out var supplier))
                    {
                        supplierName = supplier.Name;
                    }
                }

                yield return new FoundProduct(row.Id, row.CASNumber, row.Name, supplierName);
            }
        }

        /// <summary>
        /// Inserts the product into My Chemicals when no row has its ID, otherwise updates it, and
        /// then raises ProductsChanged with the outcome.
        /// </summary>
        public Task<EntityChange<viewModels.Product>> StoreProduct(viewModels.Product product)
        {
            // The null check throws on the caller's thread, before any task is created.
            if (product == null)
                throw new ArgumentNullException(nameof(product));

            var task = Task.Run(() =>
            {
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = DefaultCulture;

                // The whole lookup and write holds My Chemicals, so two saves cannot both take the
                // same new id and no search or load reads the context meanwhile.
                lock (myChemicalsDb)
                {
                    // For an ID under 10000 this looks in the GHS context, taking its lock inside
                    // the My Chemicals lock.
                    var dataItem = GetProductDataItem(product.ID);

                    bool affected = false;

                    // No row means a new product; it is inserted under a freshly assigned id, and
                    // the change carries the inserted copy, which is null when nothing was
                    // written.
                    if (dataItem == null)
                    {
                        var item = InsertProduct(product);
                        affected = item != null;
                        return new EntityChange<viewModels.Product>(EntityChangeAction.Add, item, affected); // inserted
                    }
                
                    // An existing GHS row reaches the private StoreProduct, which refuses it and
                    // returns false, so the change is reported as an unsuccessful update.
                    affected = StoreProduct(product, dataItem); // product is ok to be used for updated event
                    return new EntityChange<viewModels.Product>(EntityChangeAction.Update, product, affected); // updated
                }
            });

            // TaskScheduler.FromCurrentSynchronizationContext throws when the calling thread has
            // no synchronization context, so this method must be called from such a thread; the
            // event fires only if the task completed without fault, and the caller's task is the
            // original, which can finish before the event is raised.
            task.ContinueWith(antc => this.OnProductChanged(antc.Result),
                System.Threading.CancellationToken.None,
                TaskContinuationOptions.OnlyOnRanToCompletion,
                TaskScheduler.FromCurrentSynchronizationContext());

            return task;
        }
        /// <summary>
        /// Gives the product the next My Chemicals id, writes it with its link rows and returns a
        /// copy carrying the new id, or null if the product row was not written.
        /// </summary>
        private viewModels.Product InsertProduct(viewModels.Product product)
        {
            ProductDTO dataItem = product.ToDTO();

            // The first product gets 10000, later ones the current maximum plus one; with existing
            // ids 10000 to 10004 the new id is 10005.
            if (!myChemicalsDb.Products.Any()) 
                dataItem.Id = 10000; // to avoid mixups with all the real product ids
            else 
                dataItem.Id = myChemicalsDb.Products.Max(p => p.Id) + 1;
            

            // AttachCollections builds the link rows from dataItem.Id, so it has to run after the
            // id is assigned; otherwise the rows would carry the old id.
            dataItem = AttachCollections(dataItem, product);

            var affected = myChemicalsDb.Products.Insert(dataItem);

            // Link rows are inserted whatever the product insert reported.
            foreach (var productHazardCategory in dataItem.HazardCategories)
            {
                myChemicalsDb.ProductHazardCategories.Insert(productHazardCategory);
            }
            foreach (var productHazardStatement in dataItem.HazardStatements)
            {
                myChemicalsDb.ProductHazardStatements.Insert(productHazardStatement);
            }
            foreach (var productPrecautionaryStatement in dataItem.PrecautionaryStatements)
            {
                myChemicalsDb.ProductPrecautionaryStatements.Insert(productPrecautionaryStatement);
            }
            foreach (var productPrecautionaryText in dataItem.PrecautionaryStatementTexts)
            {
                myChemicalsDb.ProductPrecautionaryStatementTexts.Insert(productPrecautionaryText);
            }

            viewModels.Product result = null;
            if (affected > 0)
            {
                // The caller's product keeps its old ID; only the returned copy has the new one.
                result = product.Copy(dataItem.Id);
            }
            return result;
        }
        /// <summary>
        /// Rewrites an existing My Chemicals product and replaces all of its link rows; returns
        /// false for GHS products without writing anything.
        /// </summary>
        private bool StoreProduct(viewModels.Product product, ProductDTO dataItem)
        {
            if (dataItem.Id < 10000)
                /* do not change a product of the GHS database */
                return false;

            // The row is rebuilt from the view model, so the passed dataItem is used only for the
            // id check above.
            dataItem = AttachCollections(product.ToDTO(), product);
            int affected = myChemicalsDb.Products.Update(dataItem);
            

            /* remove any sub collection attached via LINQ to avoid duplications */
            myChemicalsDb.ProductHazardCategories.Delete(c => c.ProductID == dataItem.Id);
            // All four link tables are cleared for the product before the current collections are
            // inserted again, so the stored links match the product exactly and are not
            // duplicated.
            myChemicalsDb.ProductHazardStatements.Delete(c => c.ProductID == dataItem.Id);
            myChemicalsDb.ProductPrecautionaryStatements.Delete(c => c.ProductID == dataItem.Id);
            myChemicalsDb.ProductPrecautionaryStatementTexts.Delete(c => c.ProductID == dataItem.Id);

            /* insert the equivalent Database Entities (persistence model) */
            foreach (var productHazardCategory in dataItem.HazardCategories)
            {
                myChemicalsDb.ProductHazardCategories.Insert(productHazardCategory);
            }
            foreach (var productHazardStatement in dataItem.HazardStatements)
            {
                myChemicalsDb.ProductHazardStatements.Insert(productHazardStatement);
            }
            foreach (var productPrecautionaryStatement in dataItem.PrecautionaryStatements)
            {
                myChemicalsDb.ProductPrecautionaryStatements.Insert(productPrecautionaryStatement);
            }
            foreach (var productPrecautionaryText in dataItem.PrecautionaryStatementTexts)
            {
                myChemicalsDb.ProductPrecautionaryStatementTexts.Insert(productPrecautionaryText);
            }
            // The cache is updated only when the product row update reported affected rows; the
            // link tables are rewritten either way.
            var result = affected > 0;
            if (result)
                products[product.ID] = product;

            return result;
        }

        /// <summary>
        /// Deletes a non-stock product and its link rows from My Chemicals, raises ProductsChanged,
        /// and returns whether the product row was removed.
        /// </summary>
        public Task<bool> DeleteProduct(viewModels.Product entity)
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            // Stock products are refused at once with false, without starting a task or raising
            // the event.
            if (entity.IsStock)
                return Task.FromResult<bool>(false);

            ProductDTO dataItem = entity.ToDTO();

            var result = Task.Run(() =>
            {
                // Runs without a lock on the context and without setting the culture, unlike the
                // store path; the link rows are deleted even when no product row was removed.
                int deleted = myChemicalsDb.Products.Delete(dataItem);
                // remove any sub collection attached via LINQ to avoid duplications 
                myChemicalsDb.ProductHazardCategories.Delete(c => c.ProductID == dataItem.Id);
                myChemicalsDb.ProductHazardStatements.Delete(c => c.ProductID == dataItem.Id);
                myChemicalsDb.ProductPrecautionaryStatements.Delete(c => c.ProductID == dataItem.Id);
                myChemicalsDb.ProductPrecautionaryStatementTexts.Delete(c => c.ProductID == dataItem.Id);

                bool affected = deleted > 0;
                if (affected)
                    products.Remove(dataItem.Id);

                return new EntityChange<viewModels.Product>(EntityChangeAction.Delete, entity, affected);
            });

            result.ContinueWith(antc => this.OnProductChanged(antc.Result),
                System.Threading.CancellationToken.None,
                TaskContinuationOptions.OnlyOnRanToCompletion,
                TaskScheduler.FromCurrentSynchronizationContext());

            // IsCompleted is also true for a faulted task, where reading Result rethrows, so the
            // returned task faults rather than yielding false.
            return result.ContinueWith(antc => antc.IsCompleted && antc.Result.IsSuccessful);
        }

        /// <summary>
        /// Same insert-or-update flow as StoreProduct, for suppliers; the context is not locked
        /// here.
        /// </summary>
        public Task<EntityChange<viewModels.Supplier>> StoreSupplier(viewModels.Supplier supplier)
        {
            if (supplier == null)
                throw new ArgumentNullException(nameof(supplier));

            var task = Task.Run(() =>
            {
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = DefaultCulture;

                var supplierDataItem = GetSupplierDataItem(supplier.Id);

                bool affected = false;

                if (supplierDataItem == null)
                {
                    var item = InsertSupplier(supplier);
                    affected = item != null;
                    return new EntityChange<viewModels.Supplier>(EntityChangeAction.Add, item, affected);
                }

                affected = StoreSupplier(supplier, supplierDataItem);
                return new EntityChange<viewModels.Supplier>(EntityChangeAction.Update, supplier, affected);
            });

            task.ContinueWith(antc => this.OnSupplierChanged(antc.Result),
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnRanToCompletion,
                TaskScheduler.FromCurrentSynchronizationContext());

            return task;
        }
        /// <summary>
        /// Gives the supplier the next My Chemicals id (10000 when the table is empty, otherwise
        /// the maximum plus one) and adds the copy to the supplier cache.
        /// </summary>
        private viewModels.Supplier InsertSupplier(viewModels.Supplier supplier)
        {
            var dataItem = supplier.ToDTO();

            if (!myChemicalsDb.Suppliers.Any()) 
                dataItem.Id = 10000; // all mychemicals suppliers ids start from 10000
            else 
                dataItem.Id = myChemicalsDb.Suppliers.Max(p => p.Id) + 1;

            int affected = myChemicalsDb.Suppliers.Insert(dataItem);

            viewModels.Supplier result = null;
            if (affected > 0)
            {
                result = supplier.Copy(dataItem.Id);
                // Writes into the supplier dictionary, which exists only after GetSuppliers has
                // run.
                suppliers[dataItem.Id] = result;
            }
            return result;
        }

        /// <summary>
        /// Updates a My Chemicals supplier and makes the cache and every cached product that uses
        /// it point at the new instance; GHS suppliers are refused with false.
        /// </summary>
        private bool StoreSupplier(viewModels.Supplier supplier, SupplierDTO supplierDataItem)
        {
            if (supplierDataItem.Id < 10000)
                return false; // we can't change the supplier from the ghs database, it's readonly

            var dataItem = supplier.ToDTO();
            bool result = myChemicalsDb.Suppliers.Update(dataItem) > 0;

            if (result)
            {
                suppliers[supplier.Id] = supplier;
                //update all products that use the current supplier
                foreach (var product in products.Values.Where(p => p.Supplier?.Id == supplier.Id))
                {
                    // Products not yet in the product cache are untouched here and pick up the
                    // supplier when they are next loaded.
                    product.Supplier = supplier;
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes a non-stock supplier from My Chemicals and removes it from the cache; products
        /// that refer to it are not changed.
        /// </summary>
        public Task<bool> DeleteSupplier(viewModels.Supplier entity)
        {
            if (entity == null)
                throw new ArgumentNullException(nameof(entity));

            if (entity.IsStock)
                return Task.FromResult<bool>(false);

            SupplierDTO dataItem = entity.ToDTO();

            var result = Task.Run(() =>
            {
                bool affected = myChemicalsDb.Suppliers.Delete(dataItem) > 0;
                if (affected)
                {
                    suppliers.Remove(dataItem.Id);
                }
                return new EntityChange<viewModels.Supplier>(EntityChangeAction.Delete, entity, affected);
            });

            result.ContinueWith(antc => this.OnSupplierChanged(antc.Result),
                System.Threading.CancellationToken.None,
                TaskContinuationOptions.OnlyOnRanToCompletion,
                TaskScheduler.FromCurrentSynchronizationContext());

            // As in DeleteProduct, a faulted delete makes the returned task fault through the
            // Result read.
            return result.ContinueWith(antc => antc.IsCompleted && antc.Result.IsSuccessful);
        }
        #endregion

        #region - Private & protected -
        /// <summary>
        /// Locks the context the id belongs to; the lock is reentrant when the caller already holds
        /// it.
        /// </summary>
        private ProductDTO GetProductDataItem(int id)
        {
            IProductDb db = id >= 10000 ? (IProductDb)myChemicalsDb : ghsDb;
            lock (db)
                return db.Products.GetById(id);
        }
        /// <summary>
        /// Unlike GetProductDataItem this takes no lock on the context.
        /// </summary>
        private SupplierDTO GetSupplierDataItem(int id)
        {
            IProductDb db = id >= 10000 ? (IProductDb)myChemicalsDb : ghsDb;
            return db.Suppliers.GetById(id);
        }

        /// <summary>
        /// A null change is ignored; otherwise subscribers receive the repository and the change.
        /// </summary>
        private void OnSupplierChanged(EntityChange<viewModels.Supplier> change)
        {
            if (change != null)
                this.SuppliersChanged?.Invoke(this, change);
        }
        private void OnProductChanged(EntityChange<viewModels.Product> change)
        {
            if (change != null)
                this.ProductsChanged?.Invoke(this, change);
        }

        /// <summary>
        /// Maps a statement row, attaches the localization provider and switches it to the shared
        /// default language, which GetLanguages must already have set.
        /// </summary>
        private viewModels.HazardStatement Wrap(HazardStatementDTO dataItem)
        {
            var statement = dataItem.ToDomain();
            statement.LocalizationProvider = localizationProvider;
            statement.SetCurrentLanguage(viewModels.Language.Default);
            return statement;
        }
        private viewModels.PrecautionaryStatement Wrap(PrecautionaryStatementDTO dataItem)
        {
            var statement = dataItem.ToDomain();
            statement.LocalizationProvider = localizationProvider;
            statement.SetCurrentLanguage(viewModels.Language.Default);
            return statement;
        }


        #endregion   
        /// <summary>
        /// Fills the DTO's link collections from the view model using c.Id, so the id must already
        /// be final when this runs.
        /// </summary>
        private ProductDTO AttachCollections(ProductDTO c, viewModels.Product e)
        {
            c.HazardCategories = e.HazardCategories.Select(p => new ProductHazardCategoryDTO(c.Id, p.ID)).ToList();
            c.HazardStatements = e.HazardStatements.Select(p => new ProductHazardStatementDTO(c.Id, p.HazardStatementID)).ToList();
            // Only the wrapped statement's id is stored; any additional texts go to a separate
            // collection below.
            c.PrecautionaryStatements = e.PrecautionaryStatements.Select(p => new ProductPrecautionaryStatementDTO(c.Id, p.PrecautionaryStatement.PrecautionaryStatementID)).ToList();

            // An existing texts list is kept and appended to, so texts already on the DTO are
            // written as well.
            if (c.PrecautionaryStatementTexts == null)
            {
                c.PrecautionaryStatementTexts = new List<ProductPrecautionaryStatementTextDTO>();
            }

            // Only statements flagged as needing additional text contribute text rows, one per
            // entry with its language and placeholder index.
            foreach (var item in e.PrecautionaryStatements.Where(p => p.PrecautionaryStatement.NeedsAdditionalText))
            {
                var additional = item.AdditionalText.Select(t => new ProductPrecautionaryStatementTextDTO(t.PrecautionaryStatementID, t.LanguageId, c.Id, t.Text, t.PlaceholderIndex));
                if (additional.Any())
                {
                    c.PrecautionaryStatementTexts.AddRange(additional);
                }
            }

            return c;
        }
    }
}
