/*
 * Copies a product's data into the named fields of a label template's diagram graph, then rebuilds
 * the paragraph items that are bound to a document source. Most field ids map to a static
 * extractor in a lookup table. Precautionary statements take a separate asynchronous path, because
 * combined codes need the list of known statements that the constructor starts loading. A field
 * that is found stops being serialized, and an empty value leaves the field's existing content
 * untouched.
 */
using TalbeRia.Core.Diagrams;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.GHSWizard.DataAccess;
using TalbeRia.GHSWizard.Models;
using TalbeRia.GHSWizard.Properties;
using TalbeRia.Infrastructure.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace TalbeRia.GHSWizard.Services
{
    public class LabelLinker : IxtaVexLinker
    {
        public const string NameFieldId = "substance_name";
        public const string ProductIdFieldId = "product_id";
        public const string SignalWordFieldId = "signal_word";
        public const string CASNumberFieldId = "cas_number";
        public const string HazardStatementsFieldId = "hazard_statements";
        public const string PrecautionaryStatementsFieldId = "precautionary_statements";
        public const string SupplierNameFieldId = "supplier_name";
        public const string SupplierPhoneFieldId = "supplier_phone";
        public const string SupplierAddressFieldId = "supplier_address";
        
        /// <summary>
        /// Fields are filled in this order. The precautionary statements id has no entry in the
        /// processor table and is routed to its own async method instead.
        /// </summary>
        private static readonly string[] _productFields = new string[] 
        {
            NameFieldId,
            ProductIdFieldId,
            SignalWordFieldId,
            CASNumberFieldId,
            HazardStatementsFieldId,
            PrecautionaryStatementsFieldId,
            SupplierNameFieldId,
            SupplierPhoneFieldId,
            SupplierAddressFieldId
        };

        /// <summary>
        /// Only these codes get run-wrapped text. The constructor's cached list of known statements
        /// is also narrowed to these codes.
        /// </summary>
        private static readonly ISet<string> _allowedStatements = new HashSet<string>()
        {
            "P260", "P261", "P271", "P273", "P280", "P310", "P312"
        };

        /// <summary>
        /// Every extractor here receives a non-null product, because LinkLabelToProduct returns
        /// early on null.
        /// </summary>
        private static readonly Dictionary<string, Func<Product, string>> _processor = new Dictionary<string, Func<Product, string>>()
        {
            [NameFieldId] = product => product.Name.ToUpper(),
            [ProductIdFieldId] = product => product.Identifier,
            [CASNumberFieldId] = product => product?.CASNumber?.ToString(),
            [SupplierNameFieldId] = product => product?.Supplier?.Name,
            [SupplierAddressFieldId] = product => product?.Supplier?.Address,
            [SupplierPhoneFieldId] = product => product?.Supplier?.Telephone,
            [SignalWordFieldId] = ExtractSignalWord,
            [HazardStatementsFieldId] = ExtractHazardStatements
        };

        /// <summary>
        /// Stays null until the load continuation runs, so it is read only after awaiting the load
        /// task.
        /// </summary>
        private List<PrecautionaryStatement> _knownPrecautionaryStatements;

        private readonly Task _knownPrecautionaryStatementsLoad;

        public LabelLinker(IGhsRepository ghsRepo)
        {
            // If the repository task faults, reading task.Result throws inside the continuation,
            // which faults the load task. Awaiting the load task later rethrows that error.
            _knownPrecautionaryStatementsLoad = ghsRepo.GetPrecautionaryStatements()
                .ContinueWith(task => _knownPrecautionaryStatements = 
                        task.Result.Where(p => _allowedStatements.Contains(p.PrecautionaryStatementCode)).ToList());
        }

        /// <summary>
        /// Does nothing when either argument is null. Fields missing from the graph are skipped.
        /// </summary>
        public async Task LinkLabelToProduct(BrarelioLabelTemplate label, Product product)
        {
            if (label != null && product != null)
            {
                var graph = label.DiagramDocument.Graph;

                foreach (var item in _productFields)
                {
                    var field = GetField(graph, item);

                    if (field != null)
                    {
                        string value;

                        if (item == PrecautionaryStatementsFieldId)
                        {
                            value = await ExtractPrecautionaryStatementsAsync(product);
                        }
                        else
                        {
                            value = _processor[item](product);
                        }

                        // Null or empty results do not overwrite the template's default text.
                        if (!string.IsNullOrEmpty(value))
                        {
                            field.Value = value;
                        }
                    }
                }

                // Runs after every field value has been assigned, so each sourced paragraph is
                // rebuilt from its source only once.
                foreach(var item in graph.EnumerateItems().OfType<IParagraphDiagramItem>().Where(p => p.DocumentSource != null))
                {
                    item.SetDocumentFromSource();
                }
            }
        }

        private static string ExtractSignalWord(Product c)
        {
            // When the product has no signal word, a localized no-hazards text is used, looked up
            // with the product's current language code. The result is upper-cased, or is null if
            // the resource is missing.
            var signalWord = c?.SignalWord?.Word;

            if (string.IsNullOrEmpty(signalWord))
            {
                var resName = nameof(Resources.LabelWizard_GHS_SignalWord_NoHazards);
                var culture = new CultureInfo(c.CurrentLanguage.Code);

                signalWord = Resources.ResourceManager.GetString(resName, culture);
            }
            return signalWord?.ToUpper();
        }

        /// <summary>
        /// Returns a localized no-hazards text when there are no hazard statements. Otherwise each
        /// statement ends with a break and they are joined with "; ". For example, "A" and "B"
        /// become "A&lt;p:Break /&gt;; B&lt;p:Break /&gt;".
        /// </summary>
        private static string ExtractHazardStatements(Product c)
        {
            if (c == null || !c.HazardStatements.Any())
            {
                var resName = nameof(Resources.LabelWizard_GHS_HazardStatements_NoHazards);
                var culture = new CultureInfo(c.CurrentLanguage.Code);

                return Resources.ResourceManager.GetString(resName, culture);
            }

            return string.Join("; ", c?.HazardStatements.Select(h => HazardStatementWithBreak(h.HazardStatementText)).ToArray());
        }

        private async Task<string> ExtractPrecautionaryStatementsAsync(Product c)
        {
            if (c != null && c.PrecautionaryStatements.Any())
            {
                var statement = new StringBuilder();

                foreach (var code in c.PrecautionaryStatements)
                {
                    // Substring test, so a combined code such as "P301+P310" matches because it
                    // contains "P310". An exact allowed code takes the first branch below.
                    if (_allowedStatements.Any(code.PrecautionaryStatement.PrecautionaryStatementCode.Contains))
                    {
                        if (_allowedStatements.Contains(code.PrecautionaryStatement.PrecautionaryStatementCode))
                        {
                            statement.Append(HazardStatementWithBreak(PrecautionaryStatementTextWithBreak(code.FullPrecautionaryStatementText)));
                        }
                        else
                        {
                            // This runs only after the constructor's continuation has filled the
                            // list, because that load is awaited first. Each
                            // allowed code found inside the combined code has its own text wrapped
                            // in a run, so it can be formatted separately.
                            await _knownPrecautionaryStatementsLoad;
                            var detailedTypes = _knownPrecautionaryStatements.Where(p => code.PrecautionaryStatement.PrecautionaryStatementCode.Contains(p.PrecautionaryStatementCode)).ToArray();
                            var altStatement = code.FullPrecautionaryStatementText;

                            foreach (var detailedType in detailedTypes)
                            {
                                // The known statement's text must be in the same language as the
                                // product's full text, or the Replace below would find nothing.
                                if (detailedType.CurrentLanguage != code.CurrentLanguage)
                                {
                                    await detailedType.SetCurrentLanguage(code.CurrentLanguage);
                                }
                                // Each known sub-statement's text inside the combined text is
                                // replaced with the same text wrapped in a run.
                                altStatement = altStatement.Replace(detailedType.PrecautionaryStatementText, PrecautionaryStatementTextWithBreak(detailedType.PrecautionaryStatementText));
                            }
                            statement.Append(HazardStatementWithBreak(altStatement));
                        }
                    }
                    else
                    {
                        // Codes with no allowed part get only the trailing break, with no run
                        // markup.
                        statement.Append(HazardStatementWithBreak(code.FullPrecautionaryStatementText));
                    }
                    statement.Append("; ");
                }

                // Removes just the last character, which is the space of the final separator.
                // "X<p:Break />; " becomes "X<p:Break />;".
                statement.Remove(statement.Length - 1, 1);

                return statement.ToString();
            }

            return string.Empty;
        }

        private static string PrecautionaryStatementTextWithBreak(string text) => $"<p:Run>{text}</p:Run>";

        /// <summary>
        /// Adds a break only when the text does not already end with one, so text that passes
        /// through twice still carries a single break.
        /// </summary>
        private static string HazardStatementWithBreak(string c) => c.EndsWith("<p:Break />") ? c : $"{c}<p:Break />";

        /// <summary>
        /// Returns null for an empty id or an absent field. A field that is found has
        /// ShouldSerialize set to false as a side effect.
        /// </summary>
        private TalbeRia.Core.Diagrams.Fields.Field GetField(IGraphController graph, string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            var field = graph.GetField(id);

            if (field != null)
            {
                field.ShouldSerialize = false;
            }

            return field;
        }
    }

}
