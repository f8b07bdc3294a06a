/*
 * Exposes the GHS label data as queryable entity tables on top of an IQToolkit entity provider
 * supplied by the caller. Each table property hands a fixed entity ID to the provider's GetTable.
 * The attributes on that property describe the columns, the primary key and the associations that
 * link one entity to another by key. The provider is the only state the class holds, so every
 * table read through one instance shares it, and Provider returns that same object.
 */
namespace TalbeRia.GHSWizard.DataAccess
{
	using IQToolkit;
	using IQToolkit.Data;
	using IQToolkit.Data.Mapping;
	using TalbeRia.GHSWizard.DataAccess.Entities;

	public class GhsDb : IProductDb
	{
		IEntityProvider provider;

		/// <summary>
		/// The provider given here is the one every table getter and the Provider property use for
		/// the life of the instance.
		/// </summary>
		public GhsDb(IEntityProvider provider)
		{
			this.provider = provider;
		}

		public IEntityProvider Provider { get { return this.provider; } }

		/// <summary>
		/// Template is filled by matching this row's TemplateId to the Id of the GhsTemplates
		/// entity, so a supply template with TemplateId 2 gets the GhsTemplates row whose Id is 2.
		/// The Column attributes can appear in any order because each one names its member
		/// explicitly.
		/// </summary>
		[Table, Column(Member = "Id", IsPrimaryKey = true), Column(Member = "Pictogram2Center"), Column(Member = "PictogramBorder"), Column(Member = "Pictogram3Center"), Column(Member = "SupplySKU"), Column(Member = "PictogramSize"), Column(Member = "Pictogram1Center"), Column(Member = "TemplateDiamondCount"), Column(Member = "SupplyOrientationId"), Column(Member = "TemplateId"), Association(Member = "Template", KeyMembers = "TemplateId", RelatedEntityID = "GhsTemplates", RelatedKeyMembers = "Id"), Column(Member = "Pictogram5Center"), Column(Member = "Pictogram4Center")]
		public virtual IEntityTable<GhsSupplyTemplateDTO> GhsSupplyTemplates
		{
			get
			{
				// GetTable is called again on every read of the property, and nothing here keeps
				// the returned table.
				return this.provider.GetTable<GhsSupplyTemplateDTO>("GhsSupplyTemplates");
			}
		}

		/// <summary>
		/// GhsTemplates is the target of the Template association on GhsSupplyTemplates and is
		/// keyed on Id.
		/// </summary>
		[Table, Column(Member = "Id", IsPrimaryKey = true), Column(Member = "Template")]
		public virtual IEntityTable<GhsTemplateDTO> GhsTemplates
		{
			get
			{
				return this.provider.GetTable<GhsTemplateDTO>("GhsTemplates");
			}
		}

		/// <summary>
		/// A hazard category carries three associations, to its hazard statement, hazard class and
		/// signal word. Each is resolved by matching the category's own Id member against the Id of
		/// the named entity.
		/// </summary>
		[Table, Association(Member = "HazardStatement", KeyMembers = "HazardStatementId", RelatedEntityID = "HazardStatements", RelatedKeyMembers = "Id"), Association(Member = "HazardClass", KeyMembers = "HazardClassId", RelatedEntityID = "HazardClasses", RelatedKeyMembers = "Id"), Column(Member = "SignalWordId"), Column(Member = "HazardClassId"), Column(Member = "Id", IsPrimaryKey = true), Column(Member = "HazardStatementId"), Association(Member = "SignalWord", KeyMembers = "SignalWordId", RelatedEntityID = "SignalWords", RelatedKeyMembers = "Id")]
		public virtual IEntityTable<HazardCategoryDTO> HazardCategories
		{
			get
			{
				return this.provider.GetTable<HazardCategoryDTO>("HazardCategories");
			}
		}

		/// <summary>
		/// HazardSymbolId is mapped only as a column with no association, so this mapping loads no
		/// symbol row, only the related HazardCategory.
		/// </summary>
		[Table, Association(Member = "HazardCategory", KeyMembers = "HazardCategoryId", RelatedEntityID = "HazardCategories", RelatedKeyMembers = "Id"), Column(Member = "Id", IsPrimaryKey = true), Column(Member = "HazardCategoryId"), Column(Member = "HazardSymbolId")]
		public virtual IEntityTable<HazardCategorySymbolDTO> HazardCategorySymbols
		{
			get
			{
				return this.provider.GetTable<HazardCategorySymbolDTO>("HazardCategorySymbols");
			}
		}

		/// <summary>
		/// Each row ties one hazard category to one language through two associations, so a
		/// category can have a separate HazardCategoryName for each language.
		/// </summary>
		[Table, Association(Member = "Language", KeyMembers = "LanguageId", RelatedEntityID = "Languages", RelatedKeyMembers = "Id"), Association(Member = "HazardCategory", KeyMembers = "HazardCategoryId", RelatedEntityID = "HazardCategories", RelatedKeyMembers = "Id"), Column(Member = "LanguageId"), Column(Member = "Id", IsPrimaryKey = true), Column(Member = "HazardCategoryId"), Column(Member = "HazardCategoryName")]
		public virtual IEntityTable<HazardCategoryTextDTO> HazardCategoryTexts
		{
			get
			{
				return this.provider.GetTable<HazardCategoryTextDTO>("HazardCategoryTexts");
			}
		}

		/// <summary>
		/// Works the same way as HazardCategoryTexts, but for hazard classes, and adds
		/// HazardClassFamily next to the localized name.
		/// </summary>
		[Table, Association(Member = "HazardClass", KeyMembers = "HazardClassId", RelatedEntityID = "HazardClasses", RelatedKeyMembers = "Id"), Column(Member = "HazardClassId"), Column(Member = "Id", IsPrimaryKey = true), Column(Member = "LanguageId"), Association(Member = "Language", KeyMembers = "LanguageId", RelatedEntityID = "Languages", RelatedKeyMembers = "Id"), Column(Member = "HazardClassName"), Column(Member = "HazardClassFamily")]
		public virtual IEntityTable<HazardClassTextDTO> HazardClassTexts
		{
			get
			{
				return this.provider.GetTable<HazardClassTextDTO>("HazardClassTexts");
			}
		}

		[Table, Column(Member = "HazardClassCode"), Column(Member = "Id", IsPrimaryKey = true)]
		public virtual IEntityTable<HazardClassDTO> HazardClasses
		{
			get
			{
				return this.provider.GetTable<HazardClassDTO>("HazardClasses");
			}
		}

		/// <summary>
		/// KeyMembers must spell the DTO member exactly as it is declared. Here that is
		/// HazardStatementID with a capital ID, unlike HazardStatementId on HazardCategoryDTO.
		/// </summary>
		[Table, Association(Member = "Language", KeyMembers = "LanguageId", RelatedEntityID = "Languages", RelatedKeyMembers = "Id"), Association(Member = "HazardStatement", KeyMembers = "HazardStatementID", RelatedEntityID = "HazardStatements", RelatedKeyMembers = "Id"), Column(Member = "HazardStatementID"), Column(Member = "LanguageId"), Column(Member = "Id", IsPrimaryKey = true), Column(Member = "Text")]
		public virtual IEntityTable<HazardStatementTextDTO> HazardStatementTexts
		{
			get
			{
				return this.provider.GetTable<HazardStatementTextDTO>("HazardStatementTexts");
			}
		}

		[Table, Column(Member = "Id", IsPrimaryKey = true), Column(Member = "Code")]
		public virtual IEntityTable<HazardStatementDTO> HazardStatements
		{
			get
			{
				return this.provider.GetTable<HazardStatementDTO>("HazardStatements");
			}
		}

		[Table, Column(Member = "Name"), Column(Member = "Id", IsPrimaryKey = true), Column(Member = "Code")]
		public virtual IEntityTable<LanguageDTO> Languages
		{
			get
			{
				return this.provider.GetTable<LanguageDTO>("Languages");
			}
		}

		/// <summary>
		/// Pictograms map only plain columns and declare no association, so SymbolId is a stored
		/// value rather than a loaded link.
		/// </summary>
		[Table, Column(Member = "Id", IsPrimaryKey = true), Column(Member = "SymbolId"), Column(Member = "PreferredPositionY"), Column(Member = "PreferredWidth"), Column(Member = "PreferredPositionX"), Column(Member = "DisplaySymbol"), Column(Member = "PreferredHeight")]
		public virtual IEntityTable<PictogramDTO> Pictograms
		{
			get
			{
				return this.provider.GetTable<PictogramDTO>("Pictograms");
			}
		}

		[Table, Association(Member = "Language", KeyMembers = "LanguageId", RelatedEntityID = "Languages", RelatedKeyMembers = "Id"), Association(Member = "PrecautionaryStatement", KeyMembers = "PrecautionaryStatementID", RelatedEntityID = "PrecautionaryStatements", RelatedKeyMembers = "Id"), Column(Member = "Text"), Column(Member = "PrecautionaryStatementID"), Column(Member = "Id", IsPrimaryKey = true), Column(Member = "LanguageId")]
		public virtual IEntityTable<PrecautionaryStatementTextDTO> PrecautionaryStatementTexts
		{
			get
			{
				return this.provider.GetTable<PrecautionaryStatementTextDTO>("PrecautionaryStatementTexts");
			}
		}

		[Table, Column(Member = "Code"), Column(Member = "NeedsAdditionalText"), Column(Member = "Id", IsPrimaryKey = true)]
		public virtual IEntityTable<PrecautionaryStatementDTO> PrecautionaryStatements
		{
			get
			{
				return this.provider.GetTable<PrecautionaryStatementDTO>("PrecautionaryStatements");
			}
		}

		/// <summary>
		/// None of the Column attributes here sets IsPrimaryKey. Each row only pairs a ProductID
		/// with a HazardCategoryID, and both members also resolve to the Product and HazardCategory
		/// entities.
		/// </summary>
		[Table, Association(Member = "Product", KeyMembers = "ProductID", RelatedEntityID = "Products", RelatedKeyMembers = "Id"), Column(Member = "HazardCategoryID"), Association(Member = "HazardCategory", KeyMembers = "HazardCategoryID", RelatedEntityID = "HazardCategories", RelatedKeyMembers = "Id"), Column(Member = "ProductID")]
		public virtual IEntityTable<ProductHazardCategoryDTO> ProductHazardCategories
		{
			get
			{
				return this.provider.GetTable<ProductHazardCategoryDTO>("ProductHazardCategories");
			}
		}

		[Table, Association(Member = "Product", KeyMembers = "ProductID", RelatedEntityID = "Products", RelatedKeyMembers = "Id"), Association(Member = "HazardStatement", KeyMembers = "HazardStatementID", RelatedEntityID = "HazardStatements", RelatedKeyMembers = "Id"), Column(Member = "HazardStatementID"), Column(Member = "ProductID")]
		public virtual IEntityTable<ProductHazardStatementDTO> ProductHazardStatements
		{
			get
			{
				// The entity ID handed to GetTable is the singular "ProductHazardStatement", which
				// differs from the property name. The two precautionary link tables below follow
				// the same pattern.
				return this.provider.GetTable<ProductHazardStatementDTO>("ProductHazardStatement");
			}
		}

		[Table, Association(Member = "Product", KeyMembers = "ProductID", RelatedEntityID = "Products", RelatedKeyMembers = "Id"), Association(Member = "PrecautionaryStatement", KeyMembers = "PrecautionaryStatementID", RelatedEntityID = "PrecautionaryStatements", RelatedKeyMembers = "Id"), Column(Member = "PrecautionaryStatementID"), Column(Member = "ProductID")]
		public virtual IEntityTable<ProductPrecautionaryStatementDTO> ProductPrecautionaryStatements
		{
			get
			{
				return this.provider.GetTable<ProductPrecautionaryStatementDTO>("ProductPrecautionaryStatement");
			}
		}

		/// <summary>
		/// Rows carry three associations, to the product, the precautionary statement and the
		/// language, plus PlaceholderIndex and Text. As with the other product link tables, no
		/// member is marked as primary key.
		/// </summary>
		[Table, Association(Member = "Language", KeyMembers = "LanguageID", RelatedEntityID = "Languages", RelatedKeyMembers = "Id"), Association(Member = "PrecautionaryStatement", KeyMembers = "PrecautionaryStatementID", RelatedEntityID = "PrecautionaryStatements", RelatedKeyMembers = "Id"), Column(Member = "PlaceholderIndex"), Association(Member = "Product", KeyMembers = "ProductID", RelatedEntityID = "Products", RelatedKeyMembers = "Id"), Column(Member = "PrecautionaryStatementID"), Column(Member = "LanguageID"), Column(Member = "ProductID"), Column(Member = "Text")]
		public virtual IEntityTable<ProductPrecautionaryStatementTextDTO> ProductPrecautionaryStatementTexts
		{
			get
			{
				return this.provider.GetTable<ProductPrecautionaryStatementTextDTO>("ProductPrecautionaryStatementText");
			}
		}

		/// <summary>
		/// Products reach their supplier through SupplierId against Suppliers.Id. The SDS fields
		/// and CASNumber are plain columns.
		/// </summary>
		[Table, Column(Member = "SDSCreationDate"), Column(Member = "SupplierId"), Column(Member = "SDSRevisionDate"), Column(Member = "Name"), Column(Member = "SDSRevisionNumber"), Column(Member = "SDSDocument"), Column(Member = "Identifier"), Column(Member = "Id", IsPrimaryKey = true), Association(Member = "Supplier", KeyMembers = "SupplierId", RelatedEntityID = "Suppliers", RelatedKeyMembers = "Id"), Column(Member = "CASNumber")]
		public virtual IEntityTable<ProductDTO> Products
		{
			get
			{
				return this.provider.GetTable<ProductDTO>("Products");
			}
		}

		/// <summary>
		/// The column named SignalWord holds the text itself. The association to the SignalWords
		/// entity therefore uses the separate member name SignalWordRef, keyed on SignalWordId.
		/// </summary>
		[Table, Column(Member = "SignalWordId"), Column(Member = "SignalWord"), Column(Member = "Id", IsPrimaryKey = true), Association(Member = "Language", KeyMembers = "LanguageId", RelatedEntityID = "Languages", RelatedKeyMembers = "Id"), Column(Member = "LanguageId"), Association(Member = "SignalWordRef", KeyMembers = "SignalWordId", RelatedEntityID = "SignalWords", RelatedKeyMembers = "Id")]
		public virtual IEntityTable<SignalWordTextDTO> SignalWordTexts
		{
			get
			{
				return this.provider.GetTable<SignalWordTextDTO>("SignalWordTexts");
			}
		}

		/// <summary>
		/// Precedence is the only column besides Id, and the localized words for each signal word
		/// are found through SignalWordTexts.
		/// </summary>
		[Table, Column(Member = "Precedence"), Column(Member = "Id", IsPrimaryKey = true)]
		public virtual IEntityTable<SignalWordDTO> SignalWords
		{
			get
			{
				return this.provider.GetTable<SignalWordDTO>("SignalWords");
			}
		}

		/// <summary>
		/// Suppliers are the target of the Products.Supplier association. The contact fields are
		/// plain columns with no further links.
		/// </summary>
		[Table, Column(Member = "EmergencyContact"), Column(Member = "Name"), Column(Member = "EmergencyTelephone"), Column(Member = "Id", IsPrimaryKey = true), Column(Member = "Telephone"), Column(Member = "Address")]
		public virtual IEntityTable<SupplierDTO> Suppliers
		{
			get
			{
				return this.provider.GetTable<SupplierDTO>("Suppliers");
			}
		}
	}
}
