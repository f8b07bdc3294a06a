/*
 * Runs the wizard's jobs end to end through the view models and repository that
 * GhsWizardTestContainer resolves. The steps are chained by taking the last parameters recorded in
 * ghs.Navigation.Next and handing them to the next step's OnNavigatedTo. Commands return nothing
 * to await, so their background work is awaited by polling with WaitFor. A second container built
 * from the first is used to read back what a test saved. The language test builds and later
 * deletes its own copy of the GHS database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Regions;
using TalbeRia.GHSWizard.DataAccess;
using TalbeRia.GHSWizard.Events;
using TalbeRia.GHSWizard.Models;
using TalbeRia.GHSWizard.ViewModels;
using TalbeRia.Infrastructure.Model;
using Xunit;

namespace TalbeRia.Tests.GHSWizard
{
    /// <summary>
    /// The wizard's jobs through its registered services and view models. The step views and
    /// WizardNavigationService (which names the step views) need WPF, so the steps are handed on
    /// by the test as the navigation would hand them: the parameters a step passes to
    /// GoToNextStep reach the next step's OnNavigatedTo.
    /// </summary>
    public class GhsWizardJobTests
    {
        /// <summary>
        /// SpinUntil polls the condition until it is true or 20 seconds pass, and returns false on
        /// timeout; the assert turns that into a failure. Conditions read state written on other
        /// threads, so they should test what the code sets last.
        /// </summary>
        internal static void WaitFor(Func<bool> condition)
        {
            Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(20)), "timed out");
        }

        /// <summary>
        /// A context with no navigation service and no URI, only parameters, which is all these
        /// tests hand to a step's OnNavigatedTo.
        /// </summary>
        private static NavigationContext Arrive(NavigationParameters parameters) => new NavigationContext(null, null, parameters);

        /// <summary>
        /// Runs the CAS step's search and hands its parameters to the substance step. The wait
        /// accepts an empty list without a selection, because an empty result never gets one; a
        /// non-empty list is waited on until its selection is set.
        /// </summary>
        private static WizardStep_SubstanceSelectModel Search(GhsWizardTestContainer ghs, string text)
        {
            var casStep = ghs.Resolve<WizardStep_CASNumberModel>();
            var substanceStep = ghs.Resolve<WizardStep_SubstanceSelectModel>();
            casStep.SearchCommand.Execute(text);
            // Next keeps every earlier hand-on of the test as well, so only the last entry belongs
            // to this search.
            substanceStep.OnNavigatedTo(Arrive(ghs.Navigation.Next.Last()));
            // The list is set before its selection.
            WaitFor(() => substanceStep.FoundProducts != null && (substanceStep.FoundProducts.Count == 0 || substanceStep.SelectedProduct != null));
            return substanceStep;
        }

        [Fact]
        public void SearchOnTheCasStepListsTheSubstancesFoundByCasNumberOrName()
        {
            using (var ghs = new GhsWizardTestContainer())
            {
                // Searching by a CAS number finds exactly one catalogue substance.
                var byCas = Search(ghs, "67-64-1");
                var acetone = byCas.FoundProducts.Single();
                // The three fields are compared as one array so a failure shows all of them
                // together.
                Assert.Equal(new object[] { "67-64-1", "Acetone", "Northfield Chemicals Ltd" }, new object[] { acetone.CASNumber, acetone.Name, acetone.SupplierName });
                // The single found product is selected, and it is the same instance as the one in
                // the list.
                Assert.Same(acetone, byCas.SelectedProduct);

                // "anol" matches inside both names; the result order is not asserted, so the names
                // are sorted first.
                var byName = Search(ghs, "anol");
                Assert.Equal(new[] { "Ethanol", "Methanol" }, byName.FoundProducts.Select(p => p.Name).OrderBy(n => n));

                // A CAS number that is not in the catalogue gives an empty result.
                Assert.Empty(ghs.Repository.FindProducts("7440-57-5").Result);
                // A null search returns every product, which is five here.
                Assert.Equal(5, ghs.Repository.FindProducts(null).Result.Count);
            }
        }

        [Fact]
        public void SearchIgnoresCaseAndASearchThatFindsNothingListsNothing()
        {
            using (var ghs = new GhsWizardTestContainer())
            {
                // The lower-case text still finds "Acetone".
                var step = Search(ghs, "acetone");
                Assert.Equal("Acetone", step.FoundProducts.Single().Name);

                // As the search the step reruns after its substance is deleted.
                ghs.Resolve<WizardStep_CASNumberModel>().SearchCommand.Execute("no such substance");
                // The same step instance is reused, so its old list and selection must be
                // replaced, not kept.
                step.OnNavigatedTo(Arrive(ghs.Navigation.Next.Last()));
                // The list is set before its selection.
                WaitFor(() => step.FoundProducts.Count == 0 && step.SelectedProduct == null);
            }
        }

        [Fact]
        public void ChosenSubstanceReachesTheConfirmStepWithItsLabelDetails()
        {
            using (var ghs = new GhsWizardTestContainer())
            {
                Product published = null;
                // The subscription comes before the selection, so the published product is
                // captured.
                ghs.Resolve<IEventAggregator>().GetEvent<ProductSelectedEvent>().Subscribe(p => published = p);
                var substanceStep = Search(ghs, "67-56-1");
                substanceStep.MoveToNextStep.Execute(null);
                // The first entry of Next is from the search, the second from the substance step
                // moving on.
                WaitFor(() => ghs.Navigation.Next.Count == 2);

                var confirm = ghs.Resolve<WizardStep_ConfirmLabelDetailsModel>();
                confirm.OnNavigatedTo(Arrive(ghs.Navigation.Next.Last()));

                var methanol = confirm.Product;
                // The confirm step shows the very instance that was published.
                Assert.Same(published, methanol);
                Assert.Equal(new object[] { "Methanol", "MET-400", "67-56-1", "Riverside Laboratory Supplies", "Danger" },
                    new object[] { methanol.Name, methanol.Identifier, methanol.CASNumber.ToString(), methanol.Supplier.Name, methanol.SignalWord.Word });
                // Pictograms are compared in the order the product holds them, not sorted.
                Assert.Equal(new[] { "GHS06", "GHS08", "GHS02" }, methanol.Pictograms.Select(p => p.Symbol.Name));
                Assert.Equal(new[] { "H225", "H301", "H370" }, confirm.ProductHazardStatements.Select(h => h.HazardStatementCode));
                Assert.Equal("Toxic if swallowed.", confirm.ProductHazardStatements.ElementAt(1).HazardStatementText);
                // The last statement, P370+P378, is the one whose placeholder is checked below.
                Assert.Equal(new[] { "P210", "P260", "P270", "P280", "P301+P310", "P370+P378" }, confirm.ProductPrecautionaryStatements.Select(p => p.PrecautionaryStatement.PrecautionaryStatementCode));
                // The statement is shown with the product's text in its placeholder.
                Assert.Equal("In case of fire: Use alcohol-resistant foam to extinguish.", confirm.ProductPrecautionaryStatements.Last().FullPrecautionaryStatementText);
                // This catalogue product cannot be edited, whereas the product saved to My
                // Chemicals in the edit test can.
                Assert.False(confirm.EditCommand.CanExecute(null));
            }
        }

        [Fact]
        public void ProductsLoadedOrSavedAtTheSameTimeDoNotCollide()
        {
            using (var ghs = new GhsWizardTestContainer())
            {
                var repo = ghs.Repository;
                // Two steps ask for the same product before either has it cached.
                var loads = new[] { repo.GetProductById(3), repo.GetProductById(3) };
                // Both concurrent loads resolve to product 3.
                Assert.All(loads, load => Assert.Equal(3, load.Result.ID));

                var supplier = repo.GetSuppliers().Result.Single(s => s.Id == 2);
                Product New(string name)
                {
                    var product = Product.CreateNew();
                    product.Name = product.Identifier = name;
                    product.Supplier = supplier;
                    return product;
                }

                // Two new products are saved while a search holds My Chemicals.
                Task<EntityChange<Product>> first, second;
                // Holding the My Chemicals context's lock blocks anything else that locks it,
                // which is how a running search is imitated.
                lock (ghs.Resolve<IMyChemicalsManager>().GetContext())
                {
                    first = repo.StoreProduct(New("A"));
                    second = repo.StoreProduct(New("B"));
                    // Neither store finishes within 500 ms while the lock is held, showing that
                    // storing waits for the context.
                    Assert.False(Task.WhenAny(first, second).Wait(500));
                }

                // Once the lock is released both stores finish with distinct ids, 10000 and 10001,
                // in either order; sorting makes the check order-free.
                Assert.Equal(new[] { 10000, 10001 }, new[] { first.Result.Entity.ID, second.Result.Entity.ID }.OrderBy(id => id));
            }
        }

        [Fact]
        public void NewSubstanceIsSavedToMyChemicalsThenEditedCopiedAndDeleted()
        {
            using (var ghs = new GhsWizardTestContainer())
            {
                var repo = ghs.Repository;
                // My Chemicals is created from its schema on first use.
                Assert.True(File.Exists(ghs.MyChemicalsPath));
                var changes = new List<EntityChange<Product>>();
                // The event may be raised on another thread, so the list is locked on every add.
                repo.ProductsChanged += (sender, change) => { lock (changes) changes.Add(change); };

                var categories = repo.GetHazardCategories().Result;
                var product = Product.CreateNew();
                product.Name = "Test solvent";
                product.Identifier = "TS-1";
                product.CASNumber = new CasNumber("64", "17", "5");
                product.Supplier = repo.GetSuppliers().Result.Single(s => s.Id == 2);
                product.HazardCategories.Add(categories.Single(c => c.ID == 2));
                product.HazardStatements.Add(repo.GetHazardStatements().Result.Single(h => h.HazardStatementCode == "H226"));
                // Validation has to pass before the store, otherwise the test would be saving an
                // incomplete product.
                product.Validate();
                Assert.False(product.HasErrors);

                // The first product stored in a fresh My Chemicals is added with ID 10000.
                var added = repo.StoreProduct(product).Result;
                Assert.Equal(EntityChangeAction.Add, added.Action);
                Assert.Equal(10000, added.Entity.ID);
                // ProductsChanged arrives after the store's result, so it is waited for.
                WaitFor(() => changes.Count == 1);
                var found = repo.FindProducts("TS-1").Result.Single();
                // The search result shows the CAS number formatted with dashes and the supplier by
                // name.
                Assert.Equal(new object[] { 10000, "Test solvent", "64-17-5", "Riverside Laboratory Supplies" }, new object[] { found.Id, found.Name, found.CASNumber, found.SupplierName });

                // Edit: the editor works on a copy and hands the saved product back to the
                // confirm step, which shows it and lets it be edited again.
                var edit = repo.GetProductById(10000).Result.Copy();
                edit.Name = "Test solvent 2";
                edit.HazardCategories.Add(categories.Single(c => c.ID == 8));
                // Storing a product that already has an ID updates it instead of adding it.
                var updated = repo.StoreProduct(edit).Result;
                Assert.True(updated.IsSuccessful);
                Assert.Equal(EntityChangeAction.Update, updated.Action);
                // The parameters the editor hands back to the confirm step, keyed by SelectedItem.
                var returned = new NavigationParameters { { NavigationParameterKeys.SelectedItem, updated.Entity } };
                var confirm = ghs.Resolve<WizardStep_ConfirmLabelDetailsModel>();
                confirm.OnNavigatedTo(Arrive(returned));
                // The updated entity is the edited copy itself, and the confirm step shows it.
                Assert.Same(edit, confirm.Product);
                Assert.True(confirm.EditCommand.CanExecute(null));

                // A new container reads from the saved file, so the assertions inside it check
                // what was persisted.
                using (var later = new GhsWizardTestContainer(ghs))
                {
                    var reloaded = later.Repository.GetProductById(10000).Result;
                    Assert.Equal("Test solvent 2", reloaded.Name);
                    // Both categories are read back, category 2 from creation and 8 from the edit,
                    // together with the signal word and pictograms asserted next.
                    Assert.Equal(new[] { 2, 8 }, reloaded.HazardCategories.Select(c => c.ID).OrderBy(i => i));
                    Assert.Equal("Warning", reloaded.SignalWord.Word);
                    Assert.Equal(new[] { "GHS07", "GHS02" }, reloaded.Pictograms.Select(p => p.Symbol.Name));
                }

                // A copy given ID -1 is stored as a new product and gets the next ID, 10001.
                var copied = repo.StoreProduct(edit.Copy(-1)).Result;
                Assert.Equal(EntityChangeAction.Add, copied.Action);
                Assert.Equal(10001, copied.Entity.ID);
                Assert.Equal(new[] { 10000, 10001 }, repo.FindProducts("Test solvent").Result.Select(p => p.Id).OrderBy(i => i));

                // The copy is deleted, while deleting catalogue product 1 is refused with false.
                Assert.True(repo.DeleteProduct(copied.Entity).Result);
                Assert.False(repo.DeleteProduct(repo.GetProductById(1).Result).Result);
                Assert.Equal(new[] { 10000 }, repo.FindProducts("Test solvent").Result.Select(p => p.Id));
                // Four changes are expected, in this order: add, update, add and delete; the
                // refused delete adds none.
                WaitFor(() => changes.Count == 4);
                Assert.Equal(new[] { EntityChangeAction.Add, EntityChangeAction.Update, EntityChangeAction.Add, EntityChangeAction.Delete }, changes.Select(c => c.Action).ToArray());
            }
        }

        [Fact]
        public void AStatementAddedOnThePrecautionaryTabShowsItsText()
        {
            using (var ghs = new GhsWizardTestContainer())
            {
                // The editor's tabs take its product from their region's context.
                var regions = ghs.Resolve<IRegionManager>();
                // The tab looks its region up by name, so the region must exist before it is
                // resolved.
                regions.Regions.Add(new Region { Name = "EditSubstanceRegion" });
                var tab = ghs.Resolve<EditSubstance_PrecautionaryStatementsViewModel>();
                var product = Product.CreateNew();
                // Setting the region's context is what hands the product to the tab.
                regions.Regions["EditSubstanceRegion"].Context = product;
                // The available statements load in the background.
                WaitFor(() => tab.AvailablePrecautionaryStatements != null);

                // The add command takes a list of statements, here only P405.
                tab.AddPrecautionaryStatementCommand.Execute(tab.AvailablePrecautionaryStatements.Where(p => p.PrecautionaryStatementCode == "P405").ToList());

                var added = product.PrecautionaryStatements.Single();
                // The statement's full text is filled in after it is added, so the test waits for
                // it.
                WaitFor(() => added.FullPrecautionaryStatementText != null);
                Assert.Equal("Store locked up.", added.FullPrecautionaryStatementText);
            }
        }

        [Fact]
        public void SupplierIsAddedEditedAndDeletedThroughTheSupplierDialog()
        {
            using (var ghs = new GhsWizardTestContainer())
            {
                var repo = ghs.Repository;
                // The general tab lists the suppliers before its dialog is opened.
                repo.GetSuppliers().Wait();

                var closed = 0;
                var dialog = ghs.Resolve<SupplierEditViewModel>();
                // Each time the dialog closes, the counter goes up by one, so the waits below can
                // tell each save or delete apart.
                dialog.FinishInteraction = () => Interlocked.Increment(ref closed);
                dialog.Notification = new SupplierEditRequest { Supplier = Supplier.CreateNew(), Title = "Add supplier" };
                // A supplier that has not been saved yet cannot be deleted.
                Assert.False(dialog.DeleteSupplierCommand.CanExecute(null));
                // Saving an empty supplier fails validation: the dialog stays open and the
                // supplier shows errors.
                dialog.SaveCommand.Execute(null);
                Assert.Equal(0, closed);
                Assert.True(dialog.Supplier.HasErrors);

                dialog.Supplier.Name = "Own supplier";
                dialog.Supplier.Telephone = "+1 555 0142";
                dialog.SaveCommand.Execute(null);
                // With a name and a telephone number the save succeeds and closes the dialog; the
                // new supplier gets ID 10000.
                WaitFor(() => closed == 1);
                var own = repo.GetSuppliers().Result.Single(s => s.Name == "Own supplier");
                Assert.Equal(10000, own.Id);

                // The edit is made on a copy, as the dialog is given one for editing.
                var copy = own.Copy();
                copy.Address = "1 Test Road";
                dialog.Notification = new SupplierEditRequest { Supplier = copy, Title = "Edit supplier" };
                dialog.SaveCommand.Execute(null);
                WaitFor(() => closed == 2);
                using (var later = new GhsWizardTestContainer(ghs))
                    Assert.Equal("1 Test Road", later.Repository.GetSuppliers().Result.Single(s => s.Id == 10000).Address);

                ((IInteractionRequest)dialog.ConfirmDeletionRequest).Raised += (sender, e) =>
                {
                    ((IConfirmation)e.Context).Confirmed = true;
                    // The handler confirms the deletion and calls back, as a user answering yes
                    // would.
                    e.Callback();
                };
                Assert.True(dialog.DeleteSupplierCommand.CanExecute(null));
                dialog.DeleteSupplierCommand.Execute(null);
                WaitFor(() => closed == 3);
                // After deletion the supplier is gone from the repository's list.
                Assert.DoesNotContain(repo.GetSuppliers().Result, s => s.Id == 10000);

                dialog.Notification = new SupplierEditRequest { Supplier = repo.GetSuppliers().Result.First().Copy() };
                // The first listed supplier cannot be deleted from the dialog.
                Assert.False(dialog.DeleteSupplierCommand.CanExecute(null));
            }
        }

        [Fact]
        public void ThePlaceholderTextFilledInForANewProductIsSavedWithIt()
        {
            using (var ghs = new GhsWizardTestContainer())
            {
                var repo = ghs.Repository;
                // A new product's placeholder is filled in (as the fill-in dialog does), saved and
                // read back.
                var product = Product.CreateNew();
                product.Name = "Waste";
                product.Identifier = "W-1";
                product.Supplier = repo.GetSuppliers().Result.First();
                var p501 = repo.GetPrecautionaryStatements().Result.Single(p => p.PrecautionaryStatementCode == "P501");
                // The statement is built here rather than loaded, so it is given the localization
                // provider by hand.
                var statement = new ProductPrecautionaryStatement(product, p501) { LocalizationProvider = ghs.Resolve<IGhsLocalizationProvider>() };
                product.PrecautionaryStatements.Add(statement);
                // As the precautionary statements tab does, in the product's language.
                statement.SetCurrentLanguage(Language.Default).Wait();
                // P501 has a placeholder, so it needs extra text until that text is supplied.
                Assert.True(statement.NeedsAdditionalText);
                statement.AddAdditionalPrecautionaryStatementText(new AdditionalPrecautionaryStatementText(p501.PrecautionaryStatementID, null, product.ID, "the municipal collection point", 0));
                Assert.False(statement.NeedsAdditionalText);
                var id = repo.StoreProduct(product).Result.Entity.ID;

                using (var later = new GhsWizardTestContainer(ghs))
                {
                    var saved = later.Repository.GetProductById(id).Result.PrecautionaryStatements.Single();
                    // Read back from the saved file, the full text has the filled-in words in
                    // place of the placeholder, and nothing more is needed.
                    Assert.Equal("Dispose of contents/container to the municipal collection point.", saved.FullPrecautionaryStatementText);
                    Assert.False(saved.NeedsAdditionalText);
                }
            }
        }

        [Fact]
        public void SwitchingTheLanguageSwitchesTheProductsTexts()
        {
            // A second language, made by the test: every English text, marked.
            var ghsDb = Path.Combine(Path.GetTempPath(), "ghs-de-" + Guid.NewGuid().ToString("N") + ".db");
            // The test writes to a copy so the shipped database is left unchanged.
            File.Copy(GhsWizardTestContainer.GhsDbPath, ghsDb);
            try
            {
                using (var connection = new System.Data.SQLite.SQLiteConnection("Data Source=" + ghsDb))
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    // Adds language 2 with every text copied from the existing rows and prefixed
                    // "de ", except the two signal words, which are given their own words.
                    command.CommandText = @"INSERT INTO Languages (Id, Code, Name) VALUES (2, 'DE', 'Deutsch');
                        INSERT INTO HazardClassTexts (HazardClassId, LanguageId, HazardClassName, HazardClassFamily) SELECT HazardClassId, 2, 'de ' || HazardClassName, HazardClassFamily FROM HazardClassTexts;
                        INSERT INTO HazardCategoryTexts (HazardCategoryId, LanguageId, HazardCategoryName) SELECT HazardCategoryId, 2, 'de ' || HazardCategoryName FROM HazardCategoryTexts;
                        INSERT INTO SignalWordTexts (SignalWordId, LanguageId, SignalWord) VALUES (1, 2, 'Gefahr'), (2, 2, 'Achtung');
                        INSERT INTO HazardStatementTexts (HazardStatementID, LanguageId, Text) SELECT HazardStatementID, 2, 'de ' || Text FROM HazardStatementTexts;
                        INSERT INTO PrecautionaryStatementTexts (PrecautionaryStatementID, LanguageId, Text) SELECT PrecautionaryStatementID, 2, 'de ' || Text FROM PrecautionaryStatementTexts;";
                    // The whole batch runs as a single command.
                    command.ExecuteNonQuery();
                }

                using (var ghs = new GhsWizardTestContainer(ghsDb))
                {
                    var languages = ghs.Repository.GetLanguages().Result;
                    // The default language stays English even though a second one exists.
                    Assert.Equal("EN", Language.Default.Code);
                    var german = languages.Single(l => l.Code == "DE");
                    var acetone = ghs.Repository.GetProductById(1).Result;
                    Assert.Equal("Danger", acetone.SignalWord.Word);

                    // Switching the language reloads the signal word and every statement and
                    // category text in that language.
                    acetone.SetCurrentLanguage(german).Wait();
                    Assert.Equal(german, acetone.CurrentLanguage);
                    Assert.Equal("Gefahr", acetone.SignalWord.Word);
                    Assert.Equal("de Highly flammable liquid and vapour.", acetone.HazardStatements.First().HazardStatementText);
                    Assert.Equal("de Flammable liquid, category 2", acetone.HazardCategories.First().CategoryName);
                    // The statement with a placeholder is switched too, and its default filling is
                    // kept.
                    Assert.Equal("de Dispose of contents/container to an approved waste disposal plant.",
                        acetone.PrecautionaryStatements.Single(p => p.PrecautionaryStatement.NeedsAdditionalText).FullPrecautionaryStatementText);

                    // Switching back restores the English texts.
                    acetone.SetCurrentLanguage(Language.Default).Wait();
                    Assert.Equal("Danger", acetone.SignalWord.Word);
                    Assert.Equal("Highly flammable liquid and vapour.", acetone.HazardStatements.First().HazardStatementText);
                }
            }
            finally
            {
                // Clearing the pools closes the pooled connections, so the temporary file is not
                // held open when it is deleted.
                System.Data.SQLite.SQLiteConnection.ClearAllPools();
                File.Delete(ghsDb);
            }
        }
    }
}
