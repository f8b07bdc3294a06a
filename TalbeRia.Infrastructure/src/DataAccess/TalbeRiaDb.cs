/*
 * Describes the supplies schema to IQToolkit: each property is one table, and its attributes name
 * the mapped DTO members, the key and the links to other tables. Each getter asks the shared
 * provider for its table by name. These names match the RelatedEntityID values used in
 * associations. That is how a Ribbon row's ColorID, for example, is matched to a Colors row's Id,
 * with the result placed in RibbonDTO.Color. Apart from the provider passed to the constructor,
 * the class holds no state.
 */
using System;
using IQToolkit;
using IQToolkit.Data.Mapping;
using TalbeRia.Infrastructure.DataAccess.DTO;

// All IQToolkit Mapping attributes have to be fully qualified, even when using the global using statements.
using AssociationAttribute = IQToolkit.Data.Mapping.AssociationAttribute;
using ColumnAttribute = IQToolkit.Data.Mapping.ColumnAttribute;
using TableAttribute = IQToolkit.Data.Mapping.TableAttribute;

namespace TalbeRia.Infrastructure.DataAccess
{
	public class TalbeRiaDb
	{
		/// <summary>
		/// Set once by the constructor; every table getter goes through it.
		/// </summary>
		private IEntityProvider _provider;

		public TalbeRiaDb(IEntityProvider provider)
		{
			_provider = provider;
		}

		public IEntityProvider Provider
		{
			get
			{
				return _provider;
			}
		}

		/// <summary>
		/// Only members listed in Column attributes are mapped. Graphic is filled from the
		/// SupplyGraphics row whose Id equals this row's GraphicId, so a color whose graphic key is
		/// null has no row to match.
		/// </summary>
		[Table]
		[Column(Member = "Id", IsPrimaryKey = true)]
		[Column(Member = "Code")]
		[Column(Member = "Name")]
		[Column(Member = "GraphicId")]
		[Association(Member = "Graphic", KeyMembers = "GraphicId", RelatedEntityID = "SupplyGraphics", RelatedKeyMembers = "Id")]
		public virtual IEntityTable<ColorDTO> Colors
		{
			get
			{
				// A new table object is requested on each read of the property; the string is the
				// same ID that other tables' associations give as RelatedEntityID.
				return this._provider.GetTable<ColorDTO>("Colors");
			}
		}

		/// <summary>
		/// Referenced by Printers through SeriesID.
		/// </summary>
		[Table]
		[Column(Member = "Id", IsPrimaryKey = true)]
		[Column(Member = "Name")]
		public virtual IEntityTable<PrinterSeriesDTO> PrinterSeries
		{
			get
			{
				return this._provider.GetTable<PrinterSeriesDTO>("PrinterSeries");
			}
		}

		/// <summary>
		/// Series is resolved by matching SeriesID to PrinterSeries.Id; the ten columns line up
		/// with the ten PrinterDTO constructor parameters.
		/// </summary>
		[Table]
		[Column(Member = "Id", IsPrimaryKey = true)]
		[Column(Member = "SeriesID")]
		[Column(Member = "Driver")]
		[Column(Member = "DisplayName")]
		[Column(Member = "MinPageMediaWidth")]
		[Column(Member = "MaxPageMediaWidth")]
		[Column(Member = "MinPageMediaLength")]
		[Column(Member = "MaxPageMediaLength")]
		[Column(Member = "DefaultPageMediaWidth")]
		[Column(Member = "DefaultPageMediaLength")]
		[Association(Member = "Series", KeyMembers = "SeriesID", RelatedEntityID = "PrinterSeries", RelatedKeyMembers = "Id")]
		public virtual IEntityTable<PrinterDTO> Printers
		{
			get
			{
				return this._provider.GetTable<PrinterDTO>("Printers");
			}
		}

		/// <summary>
		/// The key is the string SKU rather than a numeric Id; Color comes from the Colors row
		/// whose Id equals ColorID.
		/// </summary>
		[Table]
		[Column(Member = "SKU", IsPrimaryKey = true)]
		[Column(Member = "ColorID")]
		[Column(Member = "Width")]
		[Association(Member = "Color", KeyMembers = "ColorID", RelatedEntityID = "Colors", RelatedKeyMembers = "Id")]
		public virtual IEntityTable<RibbonDTO> Ribbon
		{
			get
			{
				return this._provider.GetTable<RibbonDTO>("Ribbon");
			}
		}

		/// <summary>
		/// CategoryID, OptionID and SensorTypeID link to their lookup tables. Three links go to
		/// Colors or SupplyGraphics, and two go to SupplyOrientations through separate key columns,
		/// so one supply can name different default and alternate orientations.
		/// </summary>
		[Table]
		[Column(Member = "SKU")]
		[Column(Member = "CategoryID")]
		[Column(Member = "OptionID")]
		[Column(Member = "AlternateOrientationID")]
		[Column(Member = "DefaultOrientationID")]
		[Column(Member = "SensorTypeID")]
		[Column(Member = "LabelWidth")]
		[Column(Member = "LabelLength")]
		[Column(Member = "BaseSKU")]
		[Column(Member = "DashSPSKU")]
		[Column(Member = "DashCSKU")]
		[Column(Member = "DashCOnly")]
		[Column(Member = "DashSPOption")]
		[Column(Member = "DashCOption")]
		[Column(Member = "DoubleDashSKU")]
		[Column(Member = "RollWidth")]
		[Column(Member = "BackgroundGraphicID")]
		[Column(Member = "BackgroundColorID")]
		[Column(Member = "HeaderFooterColorID")]
		[Association(Member = "SupplyCategory",  KeyMembers = "CategoryID",            RelatedEntityID = "SupplyCategories", RelatedKeyMembers = "Id")]
		[Association(Member = "SupplyOption",    KeyMembers = "OptionID",              RelatedEntityID = "SupplyOptions",    RelatedKeyMembers = "Id")]
		[Association(Member = "AlternateOrientation", KeyMembers = "AlternateOrientationID", RelatedEntityID = "SupplyOrientations", RelatedKeyMembers = "Id")]
		[Association(Member = "DefaultOrientation",  KeyMembers = "DefaultOrientationID",  RelatedEntityID = "SupplyOrientations", RelatedKeyMembers = "Id")]
		[Association(Member = "SensorType",       KeyMembers = "SensorTypeID",          RelatedEntityID = "SupplySensorTypes", RelatedKeyMembers = "Id")]
		[Association(Member = "BackgroundGraphic", KeyMembers = "BackgroundGraphicID",   RelatedEntityID = "SupplyGraphics", RelatedKeyMembers = "Id")]
		[Association(Member = "BackgroundColor",   KeyMembers = "BackgroundColorID",     RelatedEntityID = "Colors", RelatedKeyMembers = "Id")]
		[Association(Member = "HeaderFooterColor", KeyMembers = "HeaderFooterColorID",   RelatedEntityID = "Colors", RelatedKeyMembers = "Id")]
		public virtual IEntityTable<SupplyDTO> Supply
		{
			get
			{
				return this._provider.GetTable<SupplyDTO>("Supply");
			}
		}

		/// <summary>
		/// Has the same orientation and sensor links as Supply, so a category carries its own
		/// default and alternate orientation; Icon comes from SupplyGraphics.
		/// </summary>
		[Table]
		[Column(Member = "Id", IsPrimaryKey = true)]
		[Column(Member = "Name")]
		[Column(Member = "IconID")]
		[Column(Member = "DefaultOrientationID")]
		[Column(Member = "AlternateOrientationID")]
        [Column(Member = "SensorTypeID")]
		[Association(Member = "Icon",                 KeyMembers = "IconID",                RelatedEntityID = "SupplyGraphics", RelatedKeyMembers = "Id")]
		[Association(Member = "DefaultOrientation",   KeyMembers = "DefaultOrientationID",  RelatedEntityID = "SupplyOrientations", RelatedKeyMembers = "Id")]
		[Association(Member = "AlternateOrientation", KeyMembers = "AlternateOrientationID", RelatedEntityID = "SupplyOrientations", RelatedKeyMembers = "Id")]
        [Association(Member = "SensorType", KeyMembers = "SensorTypeID", RelatedEntityID = "SupplySensorTypes", RelatedKeyMembers = "Id")]
		public virtual IEntityTable<SupplyCategoryDTO> SupplyCategories
		{
			get
			{
				return this._provider.GetTable<SupplyCategoryDTO>("SupplyCategories");
			}
		}

		/// <summary>
		/// Shared graphic rows, referenced by Colors.GraphicId, SupplyCategories.IconID and
		/// Supply.BackgroundGraphicID.
		/// </summary>
		[Table]
		[Column(Member = "Id", IsPrimaryKey = true)]
		[Column(Member = "Graphic")]
		public virtual IEntityTable<SupplyGraphicDTO> SupplyGraphics
		{
			get
			{
				return this._provider.GetTable<SupplyGraphicDTO>("SupplyGraphics");
			}
		}

		/// <summary>
		/// Lookup rows referenced by SupplyOptions.TypeID.
		/// </summary>
		[Table]
		[Column(Member = "Id", IsPrimaryKey = true)]
		[Column(Member = "Name")]
		public virtual IEntityTable<SupplyOptionTypeDTO> SupplyOptionTypes
		{
			get
			{
				return this._provider.GetTable<SupplyOptionTypeDTO>("SupplyOptionTypes");
			}
		}

		/// <summary>
		/// Each option row is linked to its type through TypeID and to a Colors row through
		/// ColorID.
		/// </summary>
		[Table]
		[Column(Member = "Id", IsPrimaryKey = true)]
		[Column(Member = "TypeID")]
		[Column(Member = "Name")]
		[Column(Member = "ColorID")]
		[Column(Member = "HeaderHeight")]
		[Column(Member = "FooterHeight")]
		[Association(Member = "OptionType", KeyMembers = "TypeID", RelatedEntityID = "SupplyOptionTypes", RelatedKeyMembers = "Id")]
		[Association(Member = "Color", KeyMembers = "ColorID", RelatedEntityID = "Colors", RelatedKeyMembers = "Id")]
		public virtual IEntityTable<SupplyOptionDTO> SupplyOptions
		{
			get
			{
				return this._provider.GetTable<SupplyOptionDTO>("SupplyOptions");
			}
		}

		/// <summary>
		/// The Orientation text is what DomainMapper parses as a PageOrientation name.
		/// </summary>
		[Table]
		[Column(Member = "Id", IsPrimaryKey = true)]
		[Column(Member = "Orientation")]
		public virtual IEntityTable<SupplyOrientationDTO> SupplyOrientations
		{
			get
			{
				return this._provider.GetTable<SupplyOrientationDTO>("SupplyOrientations");
			}
		}

		/// <summary>
		/// Referenced by SensorTypeID in both Supply and SupplyCategories.
		/// </summary>
		[Table]
		[Column(Member = "Id", IsPrimaryKey = true)]
		[Column(Member = "Type")]
		public virtual IEntityTable<SupplySensorTypeDTO> SupplySensorTypes
		{
			get
			{
				return this._provider.GetTable<SupplySensorTypeDTO>("SupplySensorTypes");
			}
		}

		/// <summary>
		/// Referenced by Symbols through their category key.
		/// </summary>
		[Table]
		[Column(Member = "Id", IsPrimaryKey = true)]
		[Column(Member = "Name")]
		public virtual IEntityTable<SymbolCategoryDTO> SymbolCategories
		{
			get
			{
				return this._provider.GetTable<SymbolCategoryDTO>("SymbolCategories");
			}
		}


		/// <summary>
		/// Category comes from the SymbolCategories row whose Id equals the symbol's category key.
		/// </summary>
		[Table]
		[Column(Member = "Id", IsPrimaryKey = true)]
		[Column(Member = "Symbol")]
        [Column(Member = "Name")]
        [Column(Member = "CategoryId")]
        [Association(Member = "Category", KeyMembers = "CategoryID", RelatedEntityID = "SymbolCategories", RelatedKeyMembers = "Id")]
        public virtual IEntityTable<SymbolDTO> Symbols
        {
            get
            {
                return this._provider.GetTable<SymbolDTO>("Symbols");
            }
        }
    }

}
