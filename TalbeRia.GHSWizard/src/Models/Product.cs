/*
 * Models a chemical product for GHS labelling: identity fields, a safety data sheet, a supplier,
 * and observable collections of hazard categories, hazard statements and precautionary statements.
 * The hazard categories drive the rest of the model. Any change to that collection recomputes the
 * signal word and rebuilds the pictogram list, so neither is set from outside. Changing the
 * language fans out to every localizable child and records the new language only after all of them
 * finish. Name, identifier and supplier are validated through a Prism ErrorsContainer that reports
 * to bindings via INotifyDataErrorInfo.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using TalbeRia.Core.Diagrams.Collections;
using TalbeRia.GHSWizard.DataAccess;
using Prism.Mvvm;

namespace TalbeRia.GHSWizard.Models
{
    public class Product : BindableBase, IGhsLocalizable, INotifyDataErrorInfo
    {
        /// <summary>
        /// Hazard class IDs whose GHS09-bearing H2 categories contribute no pictograms in
        /// GetPictograms when GHS02 is already listed or a physical category has hazard class 23.
        /// </summary>
        private static readonly ISet<int> ShowEquipotenialBridgingHazardClasses = new HashSet<int> { 21, 22, 24 };
        private int id;
        private string name;
        private string identifier;
        private string lotNumber;
        private CasNumber casNumber;
        private Sds sds;
        private Supplier supplier;
        private SignalWord signalWord;
        private Language currentLanguage;
        private CustomObservableCollection<Pictogram> pictograms;
        private CustomObservableCollection<ProductPrecautionaryStatement> precautionaryStatements;
        private CustomObservableCollection<HazardStatement> hazardStatements;
        private CustomObservableCollection<HazardCategory> hazardCategories;

        /// <summary>
        /// Holds validation results per property and calls RaiseErrorsChanged whenever a property's
        /// errors are set or cleared.
        /// </summary>
        private readonly ErrorsContainer<ValidationResult> errorsContainer;

        /// <summary>
        /// Chains to the private constructor first so the collections and error container exist;
        /// fields are then assigned directly, so no validation runs here.
        /// </summary>
        public Product(int id, CasNumber casNumber, string name, string identifier, Sds sds)
            : this()
        {
            this.id = id;
            this.casNumber = casNumber;
            this.name = name;
            this.identifier = identifier;
            this.sds = sds;
        }

        private Product()
        {
            hazardStatements = new CustomObservableCollection<HazardStatement>();
            precautionaryStatements = new CustomObservableCollection<ProductPrecautionaryStatement>();
            hazardCategories = new CustomObservableCollection<HazardCategory>();
            // Keeps SignalWord and Pictograms derived from HazardCategories for the life of the
            // object, including categories that Copy adds.
            hazardCategories.CollectionChanged += HazardCategories_CollectionChanged;
            pictograms = new CustomObservableCollection<Pictogram>();
            errorsContainer = new ErrorsContainer<ValidationResult>(RaiseErrorsChanged);
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private void HazardCategories_CollectionChanged(object c, NotifyCollectionChangedEventArgs e)
        {
            // Both values are recomputed from the whole collection on every change event, whatever
            // kind of change it was.
            SignalWord = ComputeSignalWord(HazardCategories);
            // Clearing before refilling rebuilds the list rather than merging it, so pictograms
            // from removed categories disappear.
            Pictograms.Clear();
            Pictograms.AddRange(GetPictograms(HazardCategories));
        }

        /// <summary>
        /// Picks the signal word with the highest Precedence among categories that have one, or
        /// null if there are no categories or none has a signal word. For precedences 1 and 2, the
        /// word with 2 wins. On a tie the earlier category wins, because OrderByDescending is
        /// stable.
        /// </summary>
        private static SignalWord ComputeSignalWord(IEnumerable<HazardCategory> categories)
        {
            if (categories.Any() == false)
                return null;

            return categories.Where(c => c.SignalWord != null).OrderByDescending(c => c.SignalWord.Precedence).Select(c => c.SignalWord).FirstOrDefault();
        }

        /// <summary>
        /// Builds the list in three passes and skips duplicates with Contains. First come the
        /// pictograms of non-H2 categories, then all pictograms of H2 categories carrying any
        /// non-GHS09 pictogram, then those of H2 categories carrying GHS09. Categories without a
        /// hazard statement are ignored.
        /// </summary>
        public static IReadOnlyCollection<Pictogram> GetPictograms(IEnumerable<HazardCategory> categories)
        {
            var validHazardStatements = categories.Where(c => c.HazardStatement != null);
            var physicalHazardStatements = validHazardStatements.Where(c => c.HazardStatement.HazardStatementCode.StartsWith("H2"));
            // These queries are lazy and are re-evaluated each time they are enumerated below.
            var physicalHazardClasses = physicalHazardStatements.Where(c => c.Pictograms.Any(p => p.Symbol.Name != "GHS09"));

            var list = validHazardStatements.Where(c => c.HazardStatement.HazardStatementCode.StartsWith("H2") == false)
                .SelectMany(cat => cat.Pictograms).Distinct().ToList();
            foreach (var pictogram in physicalHazardClasses.SelectMany(c => c.Pictograms).Distinct())
                if (list.Contains(pictogram) == false)
                    list.Add(pictogram);

            var hazardousMixturesClasses = physicalHazardStatements.Where(c => c.Pictograms.Any(p => p.Symbol.Name == "GHS09"));
            if (hazardousMixturesClasses.Any())
            {
                foreach (var c in hazardousMixturesClasses)
                {
                    foreach (var pictogram in c.Pictograms)
                    {
                        // For the listed classes, the category's pictograms are skipped when GHS02
                        // is already present or a physical category has class 23. For example, a
                        // class-21 category with GHS09 adds nothing if a non-H2 category already
                        // put GHS02 in the list.
                        if (ShowEquipotenialBridgingHazardClasses.Contains(c.HazardClass.ID))
                        {
                            if (list.Any(p => p.Symbol.Name == "GHS02"))
                                continue;
                            if (physicalHazardClasses.Any(h => h.HazardClass.ID == 23))
                                continue;
                        }

                        if (list.Contains(pictogram) == false)
                            list.Add(pictogram);
                    }
                }

                // GHS08 takes precedence over GHS09
                if (list.Any(p => p.Symbol.Name == "GHS08"))
                {
                    // SingleOrDefault expects at most one GHS09 entry, which the Contains checks
                    // on every addition above aim to ensure.
                    var ghs09 = list.Where(p => p.Symbol.Name == "GHS09").SingleOrDefault();
                    if (ghs09 != null)
                        list.Remove(ghs09);
                }
            }

            // Callers get a read-only wrapper, so the computed list cannot be altered through the
            // return value.
            return list.AsReadOnly();
        }

        public Product Copy()
        {
            return Copy(id);
        }

        /// <param name="newId">New ID.</param>
        public Product Copy(int newId)
        {
            // A new CAS number is built from its string form and a new Sds from the same four
            // values. Supplier, statements and categories are shared instances, not clones.
            var casNumber = this.casNumber == null ? null : new CasNumber(this.casNumber.ToString());
            var sds = new Sds(this.sds.RevisionNumber, this.sds.RevisionDate, this.sds.CreationDate, this.sds.Document);
            // Supplier goes through its setter, which validates only when the value is non-null; a
            // null matches the initial value, so no change is reported.
            var product = new Product(newId, casNumber, name, identifier, sds)
            {
                LotNumber = lotNumber,
                LocalizationProvider = LocalizationProvider,
                Supplier = this.Supplier
            };
            product.PrecautionaryStatements.AddRange(precautionaryStatements);
            product.HazardStatements.AddRange(hazardStatements);
            // Adding categories fires the copy's collection handler, which recomputes its
            // SignalWord and Pictograms instead of copying them.
            product.HazardCategories.AddRange(hazardCategories);
            // Assigned directly, so no localization runs and no change is raised; the shared child
            // objects keep whatever language they already have.
            product.currentLanguage = currentLanguage;
            return product;
        }

        public static Product CreateNew()
        {
            // ID -1 is the marker IsNew checks. Name, identifier and supplier stay null, and no
            // errors are recorded until Validate is called.
            var p = new Product { id = -1 };
            // Empty but non-null, so Copy, which reads sds members, works on a new product.
            p.sds = new Sds(null, null, null, null);
            p.casNumber = new CasNumber();
            return p;
        }

        public int ID
        {
            get { return id; }
        }

        public bool IsNew
        {
            get { return id == -1; }
        }

        /// <summary>
        /// Any ID below 10000 counts, including the -1 of a new product: 9999 is stock, 10000 is
        /// not.
        /// </summary>
        public bool IsStock => id < 10000;

        public Sds SDS
        {
            get { return sds; }
        }

        public CasNumber CASNumber
        {
            get { return casNumber; }
            set { SetProperty(ref casNumber, value); }
        }

        public string Identifier
        {
            get { return identifier; }
            set
            {
                // Validation runs only on an actual change, so assigning the same value leaves
                // existing errors as they are.
                bool change = SetProperty(ref identifier, value);
                if (change)
                    ValidateIdentifier();
            }
        }

        public string LotNumber
        {
            get { return lotNumber; }
            set { SetProperty(ref lotNumber, value); }
        }

        public string Name
        {
            get { return name; }
            set
            {
                bool change = SetProperty(ref name, value);
                if (change)
                    ValidateName();
            }
        }

        public Supplier Supplier
        {
            get { return supplier; }
            set
            {
                bool change = SetProperty(ref supplier, value);
                if (change)
                    ValidateSupplier();
            }
        }

        public SignalWord SignalWord
        {
            get { return signalWord; }
            // Only HazardCategories_CollectionChanged assigns this, and the private setter raises
            // PropertyChanged.
            private set { SetProperty(ref signalWord, value); }
        }

        public CustomObservableCollection<Pictogram> Pictograms
        {
            get { return pictograms; }
        }

        public CustomObservableCollection<ProductPrecautionaryStatement> PrecautionaryStatements
        {
            get { return precautionaryStatements; }
        }

        public CustomObservableCollection<HazardStatement> HazardStatements
        {
            get { return hazardStatements; }
        }

        public CustomObservableCollection<HazardCategory> HazardCategories
        {
            get { return hazardCategories; }
        }

        public Language CurrentLanguage
        {
            get { return currentLanguage; }
        }

        /// <summary>
        /// Localizes every statement, category and the signal word in parallel; pictograms are not
        /// included. CurrentLanguage changes and is announced only in the continuation. That
        /// continuation runs even if a child task faults, so the language is still recorded.
        /// </summary>
        public Task SetCurrentLanguage(Language language)
        {
            if (currentLanguage == language)
                return Task.CompletedTask;

            var tasks = new List<Task>();
            foreach (var p in precautionaryStatements)
                tasks.Add(p.SetCurrentLanguage(language));
            foreach (var p in hazardStatements)
                tasks.Add(p.SetCurrentLanguage(language));
            foreach (var p in hazardCategories)
                tasks.Add(p.SetCurrentLanguage(language));
            if (signalWord != null)
                tasks.Add(signalWord.SetCurrentLanguage(language));

            return Task.WhenAll(tasks).ContinueWith(_ =>
            {
                currentLanguage = language;
                RaisePropertyChanged(nameof(CurrentLanguage));
            });
        }

        public IGhsLocalizationProvider LocalizationProvider { get; set; }

        public bool HasErrors => errorsContainer.HasErrors;

        /// <summary>
        /// Each Validate method builds a list for one property, then either stores it or clears
        /// that property's entry, and the container raises ErrorsChanged.
        /// </summary>
        private void ValidateName()
        {
            var errors = new List<ValidationResult>();

            if (String.IsNullOrEmpty(name))
                errors.Add(new ValidationResult(false, "Product Name cannot be empty."));

            if (errors.Count > 0)
                errorsContainer.SetErrors(() => Name, errors);
            else
                errorsContainer.ClearErrors(() => Name);
        }

        private void ValidateIdentifier()
        {
            var errors = new List<ValidationResult>();

            if (String.IsNullOrEmpty(identifier))
                errors.Add(new ValidationResult(false, "Product Identifier cannot be empty."));

            if (errors.Count > 0)
                errorsContainer.SetErrors(() => Identifier, errors);
            else
                errorsContainer.ClearErrors(() => Identifier);
        }

        private void ValidateSupplier()
        {
            var errors = new List<ValidationResult>();

            if (Supplier == null)
                errors.Add(new ValidationResult(false, "Supplier cannot be empty."));

            if (errors.Count > 0)
                errorsContainer.SetErrors(() => Supplier, errors);
            else
                errorsContainer.ClearErrors(() => Supplier);
        }

        /// <summary>
        /// Runs all three checks regardless of earlier changes, which a new product needs because
        /// its setters have not yet triggered validation.
        /// </summary>
        public void Validate()
        {
            ValidateName();
            ValidateIdentifier();
            ValidateSupplier();
        }

        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            // Returns the results stored for the named property.
            return errorsContainer.GetErrors(propertyName);
        }

        private void RaiseErrorsChanged(string propertyName)
        {
            // Called by the container, never directly by the validators.
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
    }
}
