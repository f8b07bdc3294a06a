/*
 * Loads pipe label reference data from JSON files embedded in the assembly: arrow options,
 * material colors and label specifications. Each public getter returns a completed task when its
 * collection is already cached, and otherwise loads the collection on a background task. A load
 * deserializes the JSON into DTOs, maps them to models with display names from resources, and
 * stores the result for later calls. Arrow options first load the arrows file and index it by id,
 * so each option can take its parsed geometry; material colors resolve both color ids through the
 * printer management service.
 */
using TalbeRia.Core.Media;
using TalbeRia.Infrastructure;
using TalbeRia.PipeWizard.DataAccess.Entities;
using TalbeRia.PipeWizard.Models.Pipe;
using TalbeRia.PipeWizard.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace TalbeRia.PipeWizard.DataAccess
{
    public class PipeRepository : IPipeRepository
    {
        private readonly IPrinterManagementService _printerManagementService;
        /// <summary>
        /// The three cache fields start null and are assigned only at the end of a successful load,
        /// so a load that throws leaves its field null and the next call tries again.
        /// </summary>
        private IReadOnlyCollection<ArrowOption> _arrowOptions;
        private IReadOnlyCollection<MaterialColor> _materialColors;
        private IReadOnlyCollection<LabelSpecification> _labelSpecifications;

        public PipeRepository(IPrinterManagementService printerManagementService)
        {
            _printerManagementService = printerManagementService;
        }

        public Task<IReadOnlyCollection<ArrowOption>> GetArrowOptions()
        {
            // Until a load finishes, each call that sees a null field starts its own load, and
            // whichever load finishes last sets the field.
            return _arrowOptions != null
                ? Task.FromResult(_arrowOptions)
                : Task.Factory.StartNew(() => LoadArrowOptions());
        }

        public Task<IReadOnlyCollection<MaterialColor>> GetMaterialColors()
        {
            // Task.Run unwraps the async lambda's task, so the returned task completes when all
            // color lookups are done, not when the lambda first awaits.
            return _materialColors != null
                ? Task.FromResult(_materialColors)
                : Task.Run(async () => await LoadMaterialColors());
        }

        public Task<IReadOnlyCollection<LabelSpecification>> GetLabelSpecifications()
        {
            return _labelSpecifications != null
                ? Task.FromResult(_labelSpecifications)
                : Task.Factory.StartNew(() => LoadLabelSpecifications());
        }

        private static IDictionary<int, ArrowDTO> LoadArrows()
        {
            ArrowDTO[] arrows;
            // A missing resource gives a null stream, which makes the StreamReader constructor
            // throw ArgumentNullException.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("TalbeRia.PipeWizard.DataAccess.Data.Arrows.json"))
            using (var reader = new StreamReader(stream))
            using (var jsonReader = new JsonTextReader(reader))
            {
                arrows = JsonSerializer.Create().Deserialize<ArrowDTO[]>(jsonReader);
            }

            var arrowsById = new Dictionary<int, ArrowDTO>();
            foreach (var arrow in arrows)
            {
                // Invariant culture makes the geometry text parse the same way on every machine,
                // whatever the user's decimal separator is.
                arrow.GeometryCache = Geometry.CreateGeometryFromString(arrow.Geometry, CultureInfo.InvariantCulture);
                // Add throws on a repeated Id, so Arrows.json must hold unique ids.
                arrowsById.Add(arrow.Id, arrow);
            }

            return arrowsById;
        }

        private IReadOnlyCollection<ArrowOption> LoadArrowOptions()
        {
            var arrowsById = LoadArrows();

            ArrowOptionDTO[] dtoArrowOptions;
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("TalbeRia.PipeWizard.DataAccess.Data.ArrowOptions.json"))
            using (var reader = new StreamReader(stream))
            using (var jsonReader = new JsonTextReader(reader))
            {
                dtoArrowOptions = JsonSerializer.Create().Deserialize<ArrowOptionDTO[]>(jsonReader);
            }

            var arrowOptions = new List<ArrowOption>();
            foreach (var dtoArrowOption in dtoArrowOptions)
            {
                ArrowDTO arrow = null;
                if (dtoArrowOption.ArrowID.HasValue)
                {
                    // The indexer throws KeyNotFoundException when an option names an id that is
                    // missing from Arrows.json.
                    arrow = arrowsById[dtoArrowOption.ArrowID.Value];
                }

                // Display names come from resources keyed by prefix plus Key, e.g. Key "2R"
                // looks up "ArrowOptions_2R"; a missing resource yields a null name.
                var name = Resources.ResourceManager.GetString("ArrowOptions_" + dtoArrowOption.Key);
                // An option without an arrow gets null geometry and an aspect ratio of 0.
                arrowOptions.Add(new ArrowOption(
                    name,
                    arrow?.GeometryCache,
                    Convert.ToSingle(arrow?.AspectRatio ?? 0),
                    dtoArrowOption.RotationAngle,
                    (ArrowPosition)Enum.Parse(typeof(ArrowPosition), dtoArrowOption.Position)));
            }

            _arrowOptions = arrowOptions.AsReadOnly();

            return _arrowOptions;
        }

        private async Task<IReadOnlyCollection<MaterialColor>> LoadMaterialColors()
        {
            MaterialColorDTO[] dtoMaterialColors;
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("TalbeRia.PipeWizard.DataAccess.Data.MaterialColors.json"))
            using (var jsonReader = new StreamReader(stream))
            using (var jsonTextReader = new JsonTextReader(jsonReader))
            {
                dtoMaterialColors = JsonSerializer.Create().Deserialize<MaterialColorDTO[]>(jsonTextReader);
            }

            var result = new List<MaterialColor>();
            foreach (var dtoMaterialColor in dtoMaterialColors)
            {
                // Lookups are awaited one at a time, two per entry, so N entries make 2N
                // sequential calls.
                var foreColor = await _printerManagementService.GetColorById(dtoMaterialColor.ForeColorID);
                var backColor = await _printerManagementService.GetColorById(dtoMaterialColor.BackColorID);
                var name = Resources.ResourceManager.GetString("MaterialColor_" + dtoMaterialColor.Key);
                result.Add(new MaterialColor(name, foreColor, backColor));
            }

            // Unlike the arrow options, this list is cached directly rather than wrapped as
            // read-only.
            _materialColors = result;
            return _materialColors;
        }

        private IReadOnlyCollection<LabelSpecification> LoadLabelSpecifications()
        {
            LabelSpecificationDTO[] dtoLabelSpecifications;
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("TalbeRia.PipeWizard.DataAccess.Data.LabelSpecifications.json"))
            using (var jsonReader = new StreamReader(stream))
            using (var jsonTextReader = new JsonTextReader(jsonReader))
            {
                dtoLabelSpecifications = JsonSerializer
                    .Create()
                    .Deserialize<LabelSpecificationDTO[]>(jsonTextReader);
            }

            // ToArray runs the mapping once. Convert.ToDecimal on a float keeps seven significant
            // digits, so 0.1f becomes 0.1m rather than its exact binary value.
            _labelSpecifications = dtoLabelSpecifications.Select(c => new LabelSpecification(
                    Convert.ToDecimal(c.PipeSizeMin), 
                    c.PipeSizeMax.HasValue ? Convert.ToDecimal(c.PipeSizeMax.Value) : (decimal?)null, 
                    Convert.ToDecimal(c.MinLabelLength),
                    Convert.ToDecimal(c.MinSupplyWidth),
                    c.ArrowHeight,
                    c.VariablePadding,
                    c.StaticPadding,
c.FontSize))
                .ToArray();

            return _labelSpecifications;
        }
    }
}
