/*
 * Maps product, supplier and statement tables onto IQToolkit entity tables through mapping
 * attributes, and offers a session wrapper for tracked edits. MyChemicalsDb holds a
 * DbEntityProvider, and each table property asks it for a table by one of the shared name
 * constants; the attributes on that property give the column, key and association mappings.
 * StartSession builds a MyChemicalsDbSession over the same provider. That session's tables queue
 * changes until SubmitChanges sends them through its one EntitySession.
 */
using TalbeRia.GHSWizard.DataAccess.Entities;
using IQToolkit;
using IQToolkit.Data;
using IQToolkit.Data.Mapping;

namespace TalbeRia.GHSWizard.DataAccess
{
    public class MyChemicalsDb : IProductDb
    {
        public const int IndexStart = 10000;
        /// <summary>
        /// Both classes look tables up by these names, so renaming one changes which table the
        /// plain and the session properties resolve.
        /// </summary>
        public static readonly string ProductsTable = "Products";
        public static readonly string SuppliersTable = "Suppliers";
        public static readonly string ProductHazardCategoriesTable = "ProductHazardCategories";
        public static readonly string ProductHazardStatementsTable = "ProductHazardStatements";
        public static readonly string ProductPrecautionaryStatementsTable = "ProductPrecautionaryStatements";
        public static readonly string ProductPrecautionaryStatementTextsTable = "ProductPrecautionaryStatementTexts";

        public MyChemicalsDb(DbEntityProvider provider)
        {
            Provider = provider;
        }

        public DbEntityProvider Provider { get; }

        /// <summary>
        /// Each Column attribute names a ProductDTO member; attribute order has no meaning. Only Id
        /// is flagged as primary key. The getter calls GetTable on every access.
        /// </summary>
        [Column(Member = "Identifier")]
        [Column(Member = "Name")]
        [Table]
        [Column(Member = "CASNumber")]
        [Column(Member = "SDSRevisionDate")]
        [Column(Member = "SDSDocument")]
        [Column(Member = "SDSCreationDate")]
        [Column(Member = "Id", IsPrimaryKey = true)]
        [Column(Member = "SupplierId")]
        [Column(Member = "SDSRevisionNumber")]
        public virtual IEntityTable<ProductDTO> Products => Provider.GetTable<ProductDTO>(ProductsTable);

        /// <summary>
        /// Declares no primary key. The Association fills the Product member by matching this row's
        /// ProductID to Id in the Products entity.
        /// </summary>
        [Column(Member = "HazardCategoryID")]
        [Column(Member = "ProductID")]
        [Table]
        [Association(Member = "Product", KeyMembers = "ProductID", RelatedEntityID = "Products", RelatedKeyMembers = "Id")]
        public virtual IEntityTable<ProductHazardCategoryDTO> ProductHazardCategories => Provider.GetTable<ProductHazardCategoryDTO>(ProductHazardCategoriesTable);

        /// <summary>
        /// The same ProductID-to-Products association as the hazard category table, here with a
        /// HazardStatementID column.
        /// </summary>
        [Column(Member = "HazardStatementID")]
        [Association(Member = "Product", KeyMembers = "ProductID", RelatedEntityID = "Products", RelatedKeyMembers = "Id")]
        [Column(Member = "ProductID")]
        [Table]
        public virtual IEntityTable<ProductHazardStatementDTO> ProductHazardStatements => Provider.GetTable<ProductHazardStatementDTO>(ProductHazardStatementsTable);

        [Association(Member = "Product", KeyMembers = "ProductID", RelatedEntityID = "Products", RelatedKeyMembers = "Id")]
        [Table]
        [Column(Member = "ProductID")]
        [Column(Member = "PrecautionaryStatementID")]
        public virtual IEntityTable<ProductPrecautionaryStatementDTO> ProductPrecautionaryStatements => Provider.GetTable<ProductPrecautionaryStatementDTO>(ProductPrecautionaryStatementsTable);

        /// <summary>
        /// Id is the key that ProductDTO's SupplierId column holds, although no association ties
        /// the two tables here.
        /// </summary>
        [Column(Member = "EmergencyContact")]
        [Column(Member = "EmergencyTelephone")]
        [Column(Member = "Telephone")]
        [Column(Member = "Address")]
        [Table]
        [Column(Member = "Name")]
        [Column(Member = "Id", IsPrimaryKey = true)]
        public virtual IEntityTable<SupplierDTO> Suppliers => Provider.GetTable<SupplierDTO>(SuppliersTable);

        /// <summary>
        /// Two associations fill PrecautionaryStatement and Language by matching
        /// PrecautionaryStatementID and LanguageID to Id in those entities. The ProductID column
        /// carries no association.
        /// </summary>
        [Column(Member = "Text")]
        [Table]
        [Column(Member = "PrecautionaryStatementID")]
        [Column(Member = "LanguageID")]
        [Column(Member = "ProductID")]
        [Association(Member = "PrecautionaryStatement", KeyMembers = "PrecautionaryStatementID", RelatedEntityID = "PrecautionaryStatements", RelatedKeyMembers = "Id")]
        [Association(Member = "Language", KeyMembers = "LanguageID", RelatedEntityID = "Languages", RelatedKeyMembers = "Id")]
        [Column(Member = "PlaceholderIndex")]
        public virtual IEntityTable<ProductPrecautionaryStatementTextDTO> ProductPrecautionaryStatementTexts => Provider.GetTable<ProductPrecautionaryStatementTextDTO>(ProductPrecautionaryStatementTextsTable);

        /// <summary>
        /// Each call creates a separate session, so tracked changes in one are not seen or
        /// submitted by another.
        /// </summary>
        public MyChemicalsDbSession StartSession() => new MyChemicalsDbSession(Provider);
    }

    public class MyChemicalsDbSession
    {
        public MyChemicalsDbSession(DbEntityProvider provider)
        {
            Provider = provider;
            // One EntitySession per wrapper; every table property below reads from it, so edits
            // across tables are tracked together.
            Session = new EntitySession(provider);
        }

        /// <summary>
        /// Exposed as IEntityProvider although the constructor requires a DbEntityProvider.
        /// </summary>
        public IEntityProvider Provider { get; }

        public IEntitySession Session { get; }


        public virtual ISessionTable<ProductDTO> Products => Session.GetTable<ProductDTO>(MyChemicalsDb.ProductsTable);

        public virtual ISessionTable<ProductHazardCategoryDTO> ProductHazardCategories => Session.GetTable<ProductHazardCategoryDTO>(MyChemicalsDb.ProductHazardCategoriesTable);

        public virtual ISessionTable<ProductHazardStatementDTO> ProductHazardStatements => Session.GetTable<ProductHazardStatementDTO>(MyChemicalsDb.ProductHazardStatementsTable);

        public virtual ISessionTable<ProductPrecautionaryStatementDTO> ProductPrecautionaryStatements => Session.GetTable<ProductPrecautionaryStatementDTO>(MyChemicalsDb.ProductPrecautionaryStatementsTable);

        public virtual ISessionTable<SupplierDTO> Suppliers => Session.GetTable<SupplierDTO>(MyChemicalsDb.SuppliersTable);

        /// <summary>
        /// Submits every change tracked by this session's tables at once.
        /// </summary>
        public void SubmitChanges() => Session.SubmitChanges();
    }
}
