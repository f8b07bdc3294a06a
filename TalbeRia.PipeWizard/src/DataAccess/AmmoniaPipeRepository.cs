/*
 * Loads ammonia pipe-marking reference data (arrow options, components and label specifications)
 * from JSON files embedded in the assembly, turns each DTO into a model object and keeps the
 * result in a field. Each getter returns the cached collection through Task.FromResult once its
 * field is set. Otherwise it parses on a thread-pool task and stores the result when done. A
 * second call made before the first task finishes starts its own load, and whichever finishes last
 * sets the field. Arrow options are joined by ID to geometries parsed from a separate arrows file.
 * Label specifications ask the printer management service for supply details.
 */
using TalbeRia.Core.Media;
using TalbeRia.Infrastructure;
using TalbeRia.PipeWizard.DataAccess.Entities;
using TalbeRia.PipeWizard.Models.Ammonia;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace TalbeRia.PipeWizard.DataAccess
{
    public class AmmoniaPipeRepository : IAmmoniaPipeRepository
    {
        /// <summary>
        /// Used only by GetLabelSpecifications, to resolve each supply SKU.
        /// </summary>
        private readonly IPrinterManagementService printerManagementService;
        /// <summary>
        /// These caches stay null until their getter's first load completes.
        /// </summary>
        private IReadOnlyCollection<ArrowOption> arrowOptions;
        private IReadOnlyCollection<AmmoniaComponent> ammoniaComponents;
        private IReadOnlyCollection<LabelSpecification> labelSpecifications;

        public AmmoniaPipeRepository(IPrinterManagementService printerManagementService)
        {
            this.printerManagementService = printerManagementService;
        }

        /// <summary>
        /// Arrow geometries load first so each option can look up its arrow by ID.
        /// </summary>
        public Task<IReadOnlyCollection<ArrowOption>> GetArrowOptions()
        {
            if (this.arrowOptions != null) return Task.FromResult(this.arrowOptions);
            return Task.Run(() =>
            {
                var arrowDictionary = LoadArrowDTOs();

                AmmoniaArrowOptionDTO[] optionDtos;
                // GetManifestResourceStream returns null when no resource has this exact name, and
                // the StreamReader constructor then throws.
                using (var strm = Assembly.GetExecutingAssembly().GetManifestResourceStream("TalbeRia.PipeWizard.Resources.AmmoniaArrowOptions.json"))
                using (var sr = new StreamReader(strm))
                using (var reader = new JsonTextReader(sr))
                {
                    optionDtos = new JsonSerializer().Deserialize<AmmoniaArrowOptionDTO[]>(reader);
                }
                var arrowOptions = new List<ArrowOption>();
                foreach (var dto in optionDtos)
                {
                    ArrowDTO arrowDto = null;
                    // An option with no ArrowID keeps a null arrow, so it gets null geometry and
                    // an aspect ratio of 0.
                    if (dto.ArrowID != null)
                    {
                        // Throws KeyNotFoundException if the ID is not in Arrows.json.
                        arrowDto = arrowDictionary[dto.ArrowID.Value];
                    }
                    // Enum.Parse is case-sensitive here and throws if the string matches no
                    // ArrowDirection name.
                    var arrowDirection = (ArrowDirection)Enum.Parse(typeof(ArrowDirection), dto.ArrowDirection);
                    arrowOptions.Add(new ArrowOption(
                        arrowDirection,
                        arrowDto?.GeometryCache,
                        Convert.ToSingle(arrowDto?.AspectRatio ?? 0.0f),
                        dto.RotationAngle));
                }
                this.arrowOptions = arrowOptions.AsReadOnly();
                return this.arrowOptions;
            });
        }

        public Task<IReadOnlyCollection<AmmoniaComponent>> GetAmmoniaComponents()
        {
            if (this.ammoniaComponents != null) return Task.FromResult(this.ammoniaComponents);
            return Task.Run(() =>
            {
                AmmoniaComponentDTO[] componentDtos;
                using (var strm = Assembly.GetExecutingAssembly().GetManifestResourceStream("TalbeRia.PipeWizard.Resources.AmmoniaComponents.json"))
                using (var sr = new StreamReader(strm))
                using (var reader = new JsonTextReader(sr))
                {
                    componentDtos = new JsonSerializer().Deserialize<AmmoniaComponentDTO[]>(reader);
                }
                var ammoniaComponents = new List<AmmoniaComponent>();
                foreach (var dto in componentDtos)
                {
                    // Both parses throw on a string that is not a member name, which fails the
                    // whole load and leaves the cache null.
                    var physicalState = (PhysicalState)Enum.Parse(typeof(PhysicalState), dto.PhysicalState);
                    var pressureLevel = (PressureLevel)Enum.Parse(typeof(PressureLevel), dto.Pressure);
                    // The display text comes from the string resource named "AmmoniaComponents_"
                    // plus the abbreviation, so an abbreviation of "HSD" is looked up as
                    // "AmmoniaComponents_HSD".
                    var description = Properties.Resources.ResourceManager.GetString("AmmoniaComponents_" + dto.Abbreviation);
                    ammoniaComponents.Add(new AmmoniaComponent(
                        description,
                        dto.Abbreviation,
                        physicalState,
                        pressureLevel));
                }
                this.ammoniaComponents = ammoniaComponents;
                return this.ammoniaComponents;
            });
        }

        public Task<IReadOnlyCollection<LabelSpecification>> GetLabelSpecifications()
        {
            if (this.labelSpecifications != null) return Task.FromResult(this.labelSpecifications);
            // The lambda is async because supply info is looked up through an awaited service
            // call.
            return Task.Run(async () =>
            {
                AmmoniaLabelSpecificationDTO[] dtos;
                using (var strm = Assembly.GetExecutingAssembly().GetManifestResourceStream("TalbeRia.PipeWizard.Resources.AmmoniaLabelSpecifications.json"))
                using (var reader = new StreamReader(strm))
                using (var jsonReader = new JsonTextReader(reader))
                {
                    dtos = new JsonSerializer().Deserialize<AmmoniaLabelSpecificationDTO[]>(jsonReader);
                }
                var labelSpecifications = new List<LabelSpecification>();
                foreach (var dto in dtos)
                {
                    // Lookups run one at a time in file order, so the list keeps the JSON order.
                    var supplyInfo = await this.printerManagementService.FindSupplyInfo(dto.SupplySku);
                    labelSpecifications.Add(new LabelSpecification(
                        supplyInfo,
                        dto.ArrowHeight,
                        dto.StaticPadding,
                        dto.FontSize,
                        dto.AbbreviationLength,
                        dto.ArrowLength,
                        dto.BoxLength,
                        dto.LiquidBoxOffset,
                        dto.VapourBoxOffset,
                        dto.HighBoxOffset,
                        dto.LowBoxOffset));
                }
                // Set only after every lookup succeeds, so a failed lookup leaves the cache null
                // and the next call retries.
                this.labelSpecifications = labelSpecifications;
                return this.labelSpecifications;
            });
        }

        /// <summary>
        /// Builds an ID-to-arrow map and parses each geometry string once, so options that share an
        /// arrow share one Geometry.
        /// </summary>
        private static IDictionary<int, ArrowDTO> LoadArrowDTOs()
        {
            using (var strm = Assembly.GetExecutingAssembly().GetManifestResourceStream("TalbeRia.PipeWizard.Resources.Arrows.json"))
            using (var sr = new StreamReader(strm))
            using (var reader = new JsonTextReader(sr))
            {
                var arrowDtos = new JsonSerializer().Deserialize<ArrowDTO[]>(reader);
                var dict = new Dictionary<int, ArrowDTO>();
                foreach (var dto in arrowDtos)
                {
                    // InvariantCulture makes the path string parse with '.' as the decimal
                    // separator whatever the machine's locale.
                    dto.GeometryCache = Geometry.CreateGeometryFromString(dto.Geometry, CultureInfo.InvariantCulture);
                    // Dictionary.Add throws ArgumentException if two arrows share an Id.
                    dict.Add(dto.Id, dto);
                }
                return dict;
            }
        }
    }
}
