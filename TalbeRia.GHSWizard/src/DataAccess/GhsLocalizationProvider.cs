/*
 * Supplies localized GHS texts for hazard classes, signal words, hazard categories, precautionary
 * statements and hazard statements. The first request for a kind and language loads all of that
 * kind's rows for the language in one background query and caches them in a dictionary keyed by
 * (language, ID). Later requests are served from that dictionary. Each of these five lookups
 * follows the same steps: a cache check under the dictionary's lock, then a per-language task
 * dictionary that lets only one load run at a time per language, then a continuation that reads
 * the requested entry once the load has finished. Product-specific additional precautionary texts
 * are cached per (product ID, statement ID) with all languages together, read from one of two
 * databases chosen by product ID, and filtered by language on each call.
 */
namespace TalbeRia.GHSWizard.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using TalbeRia.GHSWizard.DataAccess.Entities;
    using TalbeRia.GHSWizard.Models;
    using TalbeRia.GHSWizard.Properties;

    using Prism.Logging;

    /// <summary>
    /// The localization provider for GHS texts.
    /// </summary>
    public class GhsLocalizationProvider : IGhsLocalizationProvider
    {
        /// <summary>
        /// The GHS database.
        /// </summary>
        private readonly GhsDb _db;

        /// <summary>
        /// The MyChemicals database.
        /// </summary>
        private readonly MyChemicalsDb _myChemicalsDb;

        /// <summary>
        /// The logger.
        /// </summary>
        private readonly ILoggerFacade _logger;

        /// <summary>
        /// The localized <see cref="PrecautionaryStatement"/> texts.
        /// </summary>
        private IDictionary<Tuple<Language, int>, PrecautionaryStatementText> _precautionaryStatementTexts;

        /// <summary>
        /// The localized <see cref="HazardStatement"/> texts.
        /// </summary>
        private IDictionary<Tuple<Language, int>, HazardStatementText> _hazardStatementTexts;

        /// <summary>
        /// The localized <see cref="SignalWord"/> texts.
        /// </summary>
        private IDictionary<Tuple<Language, int>, SignalWordText> _signalWordTexts;

        /// <summary>
        /// The localized <see cref="HazardClass"/> texts.
        /// </summary>
        private IDictionary<Tuple<Language, int>, HazardClassText> _hazardClassTexts;

        /// <summary>
        /// The localized <see cref="HazardCategory"/> texts.
        /// </summary>
        private IDictionary<Tuple<Language, int>, HazardCategoryText> _hazardCategoryTexts;

        /// <summary>
        /// The localized <see cref="ProductPrecautionaryStatement"/> texts.
        /// </summary>
        private readonly IDictionary<Tuple<int, int>, IEnumerable<AdditionalPrecautionaryStatementText>>
            _additionalPrecautionaryStatementTexts;

        /// <summary>
        /// The task for <see cref="PrecautionaryStatement"/> texts per language.
        /// </summary>
        private Dictionary<Language, Task> _precautionaryStatementTextsTasks = new Dictionary<Language, Task>();

        /// <summary>
        /// The task for <see cref="HazardStatement"/> texts per language.
        /// </summary>
        private Dictionary<Language, Task> _hazardStatementTextsTasks = new Dictionary<Language, Task>();

        /// <summary>
        /// The task for <see cref="SignalWord"/> texts per language.
        /// </summary>
        private Dictionary<Language, Task> _signalWordTextsTasks = new Dictionary<Language, Task>();

        /// <summary>
        /// The task for <see cref="HazardClass"/> texts per language.
        /// </summary>
        private Dictionary<Language, Task> _hazardClassTextsTasks = new Dictionary<Language, Task>();

        /// <summary>
        /// The task for <see cref="HazardCategory"/> texts per language.
        /// </summary>
        private Dictionary<Language, Task> _hazardCategoryTextsTasks = new Dictionary<Language, Task>();

        /// <summary>
        /// Initializes a new instance of the <see cref="GhsLocalizationProvider"/> class.
        /// </summary>
        /// <param name="db">The GHS database.</param>
        /// <param name="myChemicalsManager">The MyChemicals manager.</param>
        /// <param name="logger">The logger.</param>
        public GhsLocalizationProvider(GhsDb db, IMyChemicalsManager myChemicalsManager, ILoggerFacade logger)
        {
            // Every loader shares the GHS database object stored here, and every query below locks
            // on it.
            this._db = db;
            // GetContext is called only once, here, so every product-text query for a product ID
            // of 10000 or more goes through this one context for the provider's lifetime.
            this._myChemicalsDb = myChemicalsManager.GetContext();
            this._logger = logger;
            // Only this cache is created up front and is readonly. The five per-kind text
            // dictionaries stay null until their first load creates them, which is why each lookup
            // tests its field for null before locking on it.
            this._additionalPrecautionaryStatementTexts =
                new Dictionary<Tuple<int, int>, IEnumerable<AdditionalPrecautionaryStatementText>>();
        }

        /// <inheritdoc />
        public Task<HazardClassText> GetLocalizedContent(Language language, HazardClass hazardClass)
        {
            // check if all localizable content of language is loaded into dictionary
            if (this._hazardClassTexts != null)
            {
                // The lock is taken on the dictionary itself because loader tasks add entries from
                // pool threads while other calls read it, and Dictionary does not support
                // concurrent reads and writes.
                lock (this._hazardClassTexts)
                {
                    if (this._hazardClassTexts != null
                        && this._hazardClassTexts.TryGetValue(Tuple.Create(language, hazardClass.ID), out HazardClassText hazardClassText))
                    {
                        // A hit comes back as an already completed task, so callers await it the
                        // same way whether or not a load was needed.
                        return Task.FromResult(hazardClassText);
                    }
                }
            }

            // start task if not yet started; the check and the start hold the task dictionary's
            // lock, so two requests for the same language cannot both start a load
            Task task;
            // This lock covers the whole if statement that follows, including Task.Run and the Add
            // below. The loader's Remove needs the same lock, so it cannot run before the task is
            // registered. Monitor is reentrant, so the nested lock on the same object taken by
            // this thread does not block.
            lock (this._hazardClassTextsTasks)
            if (!this._hazardClassTextsTasks.TryGetValue(language, out task))
            {
                // Any cache miss reaches this point, including a language that is already loaded
                // but has no row for this ID. Task.Run queues the loader on the thread pool, and
                // the caller does not wait for it here.
                task = Task.Run(
                    () =>
                    {
                        this._logger?.Log(
                            string.Format(Resources.Debug_LoadHazardClassTexts_0, language),
                            Category.Debug,
                            Priority.None);
                        // The rows are read into an array first, so no query is pending once the
                        // database lock is released.
                        IList<HazardClassTextDTO> languageSpecificModels;

                        // Locking the shared database object makes concurrent loads of any kind or
                        // language issue their queries one at a time against it.
                        lock (this._db)
                        {
                            // ToArray runs the query inside the lock; a deferred Where alone would
                            // run later, outside it.
                            languageSpecificModels = this._db.HazardClassTexts.Where(hct => hct.LanguageId == language.Id)
                                .ToArray();
                        }

                        // The null test only skips the exchange call; CompareExchange below is
                        // what decides which dictionary wins.
                        if (this._hazardClassTexts == null)
                        {
                            // The new dictionary is installed only if the field is still null.
                            // When two loaders for different languages race here, both end up
                            // filling one shared dictionary and the loser's instance is discarded.
                            Interlocked.CompareExchange(
                                ref this._hazardClassTexts,
                                new Dictionary<Tuple<Language, int>, HazardClassText>(),
                                null);
                        }

                        // The lock is held for the whole batch, so a reader never sees a language
                        // half added.
                        lock (this._hazardClassTexts)
                        {
                            foreach (HazardClassTextDTO hazardClassText in languageSpecificModels)
                            {
                                // Add, unlike the indexer, throws ArgumentException when the
                                // (language, ID) key is already present, so a language's rows are
                                // expected to hold each hazard class ID only once.
                                this._hazardClassTexts.Add(
                                    Tuple.Create(language, hazardClassText.HazardClassId),
                                    hazardClassText.ToDomain());
                            }
                        }

                        // The count is the number of rows read: for example, 12 rows for a
                        // language log a count of 12 and add 12 entries.
                        this._logger?.Log(
                            string.Format(Resources.Debug_LoadedHazardClassTexts_0_Count_1, language, languageSpecificModels.Count),
                            Category.Debug,
                            Priority.None);

                        // remove task for later reference
                        lock (this._hazardClassTextsTasks)
                        {
                            // Removing the finished task means a later miss for this language
                            // starts a fresh load instead of reusing the completed task.
                            this._hazardClassTextsTasks.Remove(language);
                        }
                    });
                // Reentering the lock already held by the enclosing lock statement; the Add
                // therefore happens before the loader can remove the entry.
                lock (this._hazardClassTextsTasks)
                {
                    // While registered, the task is found by a concurrent request for the same
                    // language, which then waits on this load instead of starting another.
                    this._hazardClassTextsTasks.Add(language, task);
                }
            }

            // The continuation runs whether the load succeeded or failed, because no continuation
            // options are passed and antc is never inspected.
            return task.ContinueWith(
                antc =>
                {
                    // By the time this runs, the loader's lock on the dictionary has been
                    // released, so the read sees the finished batch.
                    lock (this._hazardClassTexts)
                    {
                        // The indexer throws KeyNotFoundException when the loaded rows had no
                        // entry for this ID, and that exception faults the returned task.
                        return this._hazardClassTexts[Tuple.Create(language, hazardClass.ID)];
                    }
                });
        }

        /// <inheritdoc />
        public Task<SignalWordText> GetLocalizedContent(Language language, SignalWord signalWord)
        {
            // check if all localizable content of language is loaded into dictionary
            if (this._signalWordTexts != null)
            {
                // Same cache check as for hazard classes: the dictionary is locked because a
                // loader may be adding entries to it right now.
                lock (this._signalWordTexts)
                {
                    if (this._signalWordTexts != null
                        && this._signalWordTexts.TryGetValue(Tuple.Create(language, signalWord.ID), out SignalWordText signalWordText))
                    {
                        // A cached signal word text is returned without touching the task
                        // dictionary.
                        return Task.FromResult(signalWordText);
                    }
                }
            }

            // start task if not yet started; the check and the start hold the task dictionary's
            // lock, so two requests for the same language cannot both start a load
            Task task;
            // The lock spans the test, the start and the registration, so only one signal-word
            // load per language can be registered.
            lock (this._signalWordTextsTasks)
            if (!this._signalWordTextsTasks.TryGetValue(language, out task))
            {
                // The loader reads every signal word text of the language, not only the requested
                // one.
                task = Task.Run(
                    () =>
                    {
                        this._logger?.Log(
                            string.Format(Resources.Debug_LoadSignalWordTexts_0, language),
                            Category.Debug,
                            Priority.None);
                        IList<SignalWordTextDTO> languageSpecificModels;

                        // This is the same database lock used by the other loaders, so signal-word
                        // queries wait for any query already running.
                        lock (this._db)
                        {
                            // The filter compares the row's LanguageId with language.Id; the
                            // Language object itself becomes part of the cache key.
                            languageSpecificModels = this._db.SignalWordTexts.Where(swt => swt.LanguageId == language.Id)
                                .ToArray();
                        }

                        if (this._signalWordTexts == null)
                        {
                            // Loaders for different languages share the one dictionary created by
                            // whichever loader gets here first.
                            Interlocked.CompareExchange(
                                ref this._signalWordTexts,
                                new Dictionary<Tuple<Language, int>, SignalWordText>(),
                                null);
                        }

                        lock (this._signalWordTexts)
                        {
                            foreach (SignalWordTextDTO signalWordText in languageSpecificModels)
                            {
                                // Each entry is keyed by the row's SignalWordId, which the lookup
                                // matches against signalWord.ID.
                                this._signalWordTexts.Add(
                                    Tuple.Create(language, signalWordText.SignalWordId),
                                    signalWordText.ToDomain());
                            }
                        }

                        // This loader does not remove its task afterwards. A later miss for an
                        // already loaded language therefore finds the completed task and goes
                        // straight to the continuation without querying again.
                        this._logger?.Log(
                            string.Format(Resources.Debug_LoadedSignalWordTexts_0_Count_1, language, languageSpecificModels.Count),
                            Category.Debug,
                            Priority.None);
                    });
                lock (this._signalWordTextsTasks)
                {
                    // The registered task stays in the dictionary for the provider's lifetime.
                    this._signalWordTextsTasks.Add(language, task);
                }
            }

            // If the language was loaded but has no text for this signal word, the continuation's
            // indexer throws and the returned task faults.
            return task.ContinueWith(
                antc =>
                {
                    lock (this._signalWordTexts)
                    {
                        // Reading under the lock guards against another language's loader adding
                        // entries at the same moment.
                        return this._signalWordTexts[Tuple.Create(language, signalWord.ID)];
                    }
                });
        }

        /// <inheritdoc />
        public Task<HazardCategoryText> GetLocalizedContent(Language language, HazardCategory hazardCategory)
        {
            // check if all localizable content of language is loaded into dictionary
            if (this._hazardCategoryTexts != null)
            {
                // Unlike the other lookups, the null test is not repeated inside the lock; no code
                // in this class sets the field back to null once it has been created.
                lock (this._hazardCategoryTexts)
                {
                    if (this._hazardCategoryTexts.TryGetValue(
                        Tuple.Create(language, hazardCategory.ID),
                        out HazardCategoryText hazardCategoryText))
                    {
                        // A hit returns at once; only misses reach the per-language task
                        // dictionary.
                        return Task.FromResult(hazardCategoryText);
                    }
                }
            }

            // start task if not yet started; the check and the start hold the task dictionary's
            // lock, so two requests for the same language cannot both start a load
            Task task;
            // The lock again covers the test and the registration together, so each language has
            // at most one registered hazard-category load.
            lock (this._hazardCategoryTextsTasks)
            if (!this._hazardCategoryTextsTasks.TryGetValue(language, out task))
            {
                // The loader fills the cache with the whole language's hazard category texts.
                task = Task.Run(
                    () =>
                    {
                        this._logger?.Log(
                            string.Format(Resources.Debug_LoadHazardCategoryTexts_0, language),
                            Category.Debug,
                            Priority.None);
                        IList<HazardCategoryTextDTO> languageSpecificModels;

                        // Holding the database lock for the query keeps it from overlapping
                        // queries issued by other loaders.
                        lock (this._db)
                        {
                            // The query filters rows by language only, not by category, so one
                            // load answers later requests for any category in that language.
                            languageSpecificModels = this._db.HazardCategoryTexts.Where(hct => hct.LanguageId == language.Id)
                                .ToArray();
                        }

                        if (this._hazardCategoryTexts == null)
                        {
                            // The first loader to arrive creates the shared dictionary; any later
                            // one finds it already set and keeps it.
                            Interlocked.CompareExchange(
                                ref this._hazardCategoryTexts,
                                new Dictionary<Tuple<Language, int>, HazardCategoryText>(),
                                null);
                        }

                        lock (this._hazardCategoryTexts)
                        {
                            foreach (HazardCategoryTextDTO hazardCategoryText in languageSpecificModels)
                            {
                                // Entries are keyed by the row's HazardCategoryId and the
                                // requested Language object.
                                this._hazardCategoryTexts.Add(
                                    Tuple.Create(language, hazardCategoryText.HazardCategoryId),
                                    hazardCategoryText.ToDomain());
                            }
                        }

                        // The logged count equals the number of entries just added, since each row
                        // becomes exactly one entry.
                        this._logger?.Log(
                            string.Format(
                                Resources.Debug_LoadedHazardCategoryTexts_0_Count_1,
                                language,
                                languageSpecificModels.Count),
                            Category.Debug,
                            Priority.None);

                        // remove task for later reference
                        lock (this._hazardCategoryTextsTasks)
                        {
                            // After removal, a later request that misses the cache for this
                            // language runs a new query.
                            this._hazardCategoryTextsTasks.Remove(language);
                        }
                    });
                lock (this._hazardCategoryTextsTasks)
                {
                    // This runs before the loader's Remove can take the lock, because the
                    // enclosing lock statement is still held.
                    this._hazardCategoryTextsTasks.Add(language, task);
                }
            }

            // Callers that arrive during the load share the registered task, and each gets its own
            // continuation.
            return task.ContinueWith(
                antc =>
                {
                    lock (this._hazardCategoryTexts)
                    {
                        // The continuation throws KeyNotFoundException if the category's ID has no
                        // text in this language.
                        return this._hazardCategoryTexts[Tuple.Create(language, hazardCategory.ID)];
                    }
                });
        }

        /// <inheritdoc />
        public Task<PrecautionaryStatementText> GetLocalizedContent(
            Language language,
            PrecautionaryStatement precautionaryStatement)
        {
            // check if all localizable content of language is loaded into dictionary
            if (this._precautionaryStatementTexts != null)
            {
                // The cache lookup uses PrecautionaryStatementID, the same property the loader
                // uses for its keys; a mismatch between them would make every lookup miss.
                lock (this._precautionaryStatementTexts)
                {
                    // The null test is repeated inside the lock before TryGetValue.
                    if (this._precautionaryStatementTexts != null && this._precautionaryStatementTexts.TryGetValue(
                        Tuple.Create(language, precautionaryStatement.PrecautionaryStatementID),
                        out PrecautionaryStatementText precautionaryStatementText))
                    {
                        // A cached precautionary statement text is returned as a completed task.
                        return Task.FromResult(precautionaryStatementText);
                    }
                }
            }

            // start task if not yet started; the check and the start hold the task dictionary's
            // lock, so two requests for the same language cannot both start a load
            Task task;
            // Only the first miss for a language starts the load; concurrent misses find the
            // registered task.
            lock (this._precautionaryStatementTextsTasks)
            if (!this._precautionaryStatementTextsTasks.TryGetValue(language, out task))
            {
                // The loader fetches every precautionary statement text for the language in one
                // query.
                task = Task.Run(
                    () =>
                    {
                        this._logger?.Log(
                            string.Format(Resources.Debug_LoadPrecautionaryStatementTexts_0, language),
                            Category.Debug,
                            Priority.None);
                        IList<PrecautionaryStatementTextDTO> languageSpecificModels;

                        lock (this._db)
                        {
                            // The query is run inside the database lock, and ToArray materializes
                            // it before the lock is released.
                            languageSpecificModels = this._db.PrecautionaryStatementTexts
                                .Where(pst => pst.LanguageId == language.Id)
                                .ToArray();
                        }

                        if (this._precautionaryStatementTexts == null)
                        {
                            // The dictionary is created at most once and then shared by every
                            // language.
                            Interlocked.CompareExchange(
                                ref this._precautionaryStatementTexts,
                                new Dictionary<Tuple<Language, int>, PrecautionaryStatementText>(),
                                null);
                        }

                        lock (this._precautionaryStatementTexts)
                        {
                            foreach (PrecautionaryStatementTextDTO precautionaryStatementText in languageSpecificModels)
                            {
                                // Each row adds one entry keyed by (language,
                                // PrecautionaryStatementID).
                                this._precautionaryStatementTexts.Add(
                                    Tuple.Create(language, precautionaryStatementText.PrecautionaryStatementID),
                                    precautionaryStatementText.ToDomain());
                            }
                        }

                        // The debug message reports the language and the number of rows loaded.
                        this._logger?.Log(
                            string.Format(
                                Resources.Debug_LoadedPrecautionaryStatementTexts_0_Count_1,
                                language,
                                languageSpecificModels.Count),
                            Category.Debug,
                            Priority.None);

                        // remove task for later reference
                        lock (this._precautionaryStatementTextsTasks)
                        {
                            // Removing the task lets a later miss for this language trigger a new
                            // load.
                            this._precautionaryStatementTextsTasks.Remove(language);
                        }
                    });
                lock (this._precautionaryStatementTextsTasks)
                {
                    // This registration happens before the loader can remove it, because the
                    // enclosing lock is still held.
                    this._precautionaryStatementTextsTasks.Add(language, task);
                }
            }

            // The continuation ignores the load's outcome and reads the dictionary directly.
            return task.ContinueWith(
                antc =>
                {
                    lock (this._precautionaryStatementTexts)
                    {
                        // A statement with no text in the loaded language makes the indexer throw,
                        // which faults the returned task.
                        return this._precautionaryStatementTexts[Tuple.Create(language, precautionaryStatement.PrecautionaryStatementID)];
                    }
                });
        }

        /// <inheritdoc />
        public Task<HazardStatementText> GetLocalizedContent(
            Language language,
            HazardStatement hazardStatement)
        {
            // check if all localizable content of language is loaded into dictionary
            if (this._hazardStatementTexts != null)
            {
                // The dictionary is locked for the lookup because loaders may be adding to it
                // concurrently.
                lock (this._hazardStatementTexts)
                {
                    if (this._hazardStatementTexts != null && this._hazardStatementTexts.TryGetValue(
                        Tuple.Create(language, hazardStatement.HazardStatementID),
                        out HazardStatementText hazardStatementText))
                    {
                        // Cached hazard statement texts skip both the task dictionary and the
                        // database.
                        return Task.FromResult(hazardStatementText);
                    }
                }
            }

            // start task if not yet started; the check and the start hold the task dictionary's
            // lock, so two requests for the same language cannot both start a load
            Task task;
            // The test and the registration of a load share this lock, so there is one load per
            // language at a time.
            lock (this._hazardStatementTextsTasks)
            if (!this._hazardStatementTextsTasks.TryGetValue(language, out task))
            {
                // A single background query loads all hazard statement texts for the language.
                task = Task.Run(
                    () =>
                    {
                        this._logger?.Log(
                            string.Format(Resources.Debug_LoadHazardStatementTexts_0, language),
                            Category.Debug,
                            Priority.None);
                        IList<HazardStatementTextDTO> languageSpecificModels;

                        lock (this._db)
                        {
                            // As in the other loaders, the query runs and is materialized while
                            // the database lock is held.
                            languageSpecificModels = this._db.HazardStatementTexts
                                .Where(hst => hst.LanguageId == language.Id)
                                .ToArray();
                        }

                        if (this._hazardStatementTexts == null)
                        {
                            // Only the first caller's dictionary is kept, whichever language it is
                            // loading.
                            Interlocked.CompareExchange(
                                ref this._hazardStatementTexts,
                                new Dictionary<Tuple<Language, int>, HazardStatementText>(),
                                null);
                        }

                        lock (this._hazardStatementTexts)
                        {
                            foreach (HazardStatementTextDTO hazardStatementText in languageSpecificModels)
                            {
                                // Keys use HazardStatementID, matching the lookup's
                                // hazardStatement.HazardStatementID.
                                this._hazardStatementTexts.Add(
                                    Tuple.Create(language, hazardStatementText.HazardStatementID),
                                    hazardStatementText.ToDomain());
                            }
                        }

                        // The message is logged after the entries are added and the dictionary
                        // lock has been released.
                        this._logger?.Log(
                            string.Format(
                                Resources.Debug_LoadedHazardStatementTexts_0_Count_1,
                                language,
                                languageSpecificModels.Count),
                            Category.Debug,
                            Priority.None);

                        // remove task for later reference
                        lock (this._hazardStatementTextsTasks)
                        {
                            // After this, a miss for the language starts a new load rather than
                            // reusing this task.
                            this._hazardStatementTextsTasks.Remove(language);
                        }
                    });
                lock (this._hazardStatementTextsTasks)
                {
                    // Concurrent callers for the same language now wait on this task instead of
                    // querying again.
                    this._hazardStatementTextsTasks.Add(language, task);
                }
            }

            // The continuation runs once the load completes, whatever the load's outcome.
            return task.ContinueWith(
                antc =>
                {
                    lock (this._hazardStatementTexts)
                    {
                        // The indexer throws KeyNotFoundException if the statement has no text in
                        // this language.
                        return this._hazardStatementTexts[Tuple.Create(language, hazardStatement.HazardStatementID)];
                    }
                });
        }

        /// <inheritdoc />
        public Task<IEnumerable<AdditionalPrecautionaryStatementText>> GetLocalizedContent(
            Language language,
            ProductPrecautionaryStatement productPrecautionaryStatement)
        {
            // Either a completed task from the cache or a new database load ends up in this
            // variable, and both paths then share the same language filter.
            Task<IEnumerable<AdditionalPrecautionaryStatementText>> loadAdditionalPrecautionaryStatement =
                null;
            // The key holds no language, so one cache entry holds the texts of every language for
            // this product and statement, and filtering happens per call.
            Tuple<int, int> key = Tuple.Create(
                productPrecautionaryStatement.Product.ID,
                productPrecautionaryStatement.PrecautionaryStatement.PrecautionaryStatementID);
            IEnumerable<AdditionalPrecautionaryStatementText> localizedContent;
            // The lock guards this dictionary, which loader tasks write from pool threads.
            lock (this._additionalPrecautionaryStatementTexts)
            {
                this._additionalPrecautionaryStatementTexts.TryGetValue(key, out localizedContent);
            }

            // A cached entry is never empty, because only non-empty results are stored.
            if (localizedContent != null)
            {
                loadAdditionalPrecautionaryStatement = Task.FromResult(localizedContent);
            }
            else
            {
                // There is no per-key task dictionary here, so concurrent misses for the same key
                // each run their own query.
                loadAdditionalPrecautionaryStatement = Task.Run<IEnumerable<AdditionalPrecautionaryStatementText>>(
                    () =>
                    {
                        // The product ID picks the database: for example, ID 10000 reads from the
                        // MyChemicals context, while ID 9999 reads from the GHS database.
                        IProductDb productDb = productPrecautionaryStatement.Product.ID >= 10000
                                                   ? this._myChemicalsDb
                                                   : (IProductDb)this._db;
                        List<ProductPrecautionaryStatementTextDTO> models;

                        // The lock is taken on whichever database was chosen, matching the locks
                        // the other loaders take on the GHS database.
                        lock (productDb)
                        {
                            // Rows must match both the product ID and the precautionary statement
                            // ID; language is not filtered here.
                            models = productDb.ProductPrecautionaryStatementTexts.Where(
                                    pst => pst.ProductID == productPrecautionaryStatement.Product.ID
                                           && pst.PrecautionaryStatementID
                                           == productPrecautionaryStatement.PrecautionaryStatement
                                               .PrecautionaryStatementID)
                                .ToList();
                        }

                        // The texts are converted to domain objects once, and that array is both
                        // cached and returned.
                        AdditionalPrecautionaryStatementText[] texts = models.Select(pst => pst.ToDomain())
                            .ToArray();
                        // Empty results are not cached, so a pair that has no rows is queried
                        // again on every call.
                        if (texts.Length > 0)
                        {
                            lock (this._additionalPrecautionaryStatementTexts)
                            {
                                // An entry already stored by another call for the same key is
                                // replaced; the lock only guards the dictionary while the entry is
                                // written.
                                this._additionalPrecautionaryStatementTexts[key] = texts;
                            }
                        }

                        // The unfiltered texts go to the continuation, which applies the language
                        // rule.
                        return texts;
                    });
            }

            // The same continuation handles both cached and freshly loaded texts.
            return loadAdditionalPrecautionaryStatement.ContinueWith<IEnumerable<AdditionalPrecautionaryStatementText>>(
                antc =>
                    {
                        // Result rethrows a failed load as an AggregateException, and that
                        // exception faults the returned task.
                        IEnumerable<AdditionalPrecautionaryStatementText> texts = antc.Result;
                        // Only texts whose LanguageId is set and equal to the requested language's
                        // Id are kept here.
                        IEnumerable<AdditionalPrecautionaryStatementText> filterResults =
                            texts.Where(p => p.LanguageId.HasValue && p.LanguageId.Value == language.Id);

                        // fallback to texts without language
                        if (!filterResults.Any())
                        {
                            // When no text matches the language, the texts without a language are
                            // used instead. For example, with texts for languages 1 and 2 and one
                            // without a language, a request for language 3 returns the one without
                            // a language; a request for language 1 returns only the language 1
                            // texts.
                            filterResults = texts.Where(p => !p.LanguageId.HasValue);
                        }

                        // ToArray evaluates the deferred filter once, so the caller gets a fixed
                        // array rather than a query re-run on each enumeration.
                        return filterResults.ToArray();
                    });
        }
    }
}
