/*
 * Maps three supply tables (colors, supplies and supply graphics) onto DTO types through IQToolkit
 * attributes, and hands out typed entity tables from the injected provider. The attributes on each
 * property name its columns, its primary key and its associations. Colors and supplies both point
 * to graphics, and supplies also point to colors, so queries can reach related rows through
 * navigation members.
 */
namespace TalbeRia.Infrastructure.DataAccess
{
    using IQToolkit;
    using IQToolkit.Data.Mapping;
    using DTO;

    public class CustomSuppliesDB
    {
        /// <summary>
        /// The index start
        /// </summary>
        public const int IndexStart = 10000;

        /// <summary>
        /// Set once in the constructor. Every table property asks it for its table by name, so all
        /// three tables come from this one provider.
        /// </summary>
        IEntityProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomSuppliesDB"/> class.
        /// </summary>
        /// <param name="provider">The provider.</param>
        public CustomSuppliesDB(IEntityProvider provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// Gets the provider.
        /// </summary>
        /// <value>
        /// The provider.
        /// </value>
        public IEntityProvider Provider
        {
            get { return this.provider; }
        }

        /// <summary>
        /// Gets the colors.
        /// </summary>
        /// <value>
        /// The colors.
        /// </value>
        [Table]
        [Column(Member = "Id", IsPrimaryKey = true)]
        [Column(Member = "Name")]
        [Column(Member = "Code")]
        [Column(Member = "GraphicId")]
        [Association(Member = "Graphic", KeyMembers = "GraphicId", RelatedEntityID = "SupplyGraphics", RelatedKeyMembers = "Id")]
        public virtual IEntityTable<ColorDTO> Colors
        {
            // GraphicId joins to SupplyGraphics.Id to fill the Graphic member.
            get
            {
                return this.provider.GetTable<ColorDTO>("Colors");
            }
        }

        /// <summary>
        /// Gets the supplies.
        /// </summary>
        /// <value>
        /// The supplies.
        /// </value>
        [Table]
        [Column(Member = "Id", IsPrimaryKey = true)]
        [Column(Member = "SKU")]
        [Column(Member = "BaseSKU")]
        [Column(Member = "Name")]
        [Column(Member = "CategoryID")]
        [Column(Member = "OptionID")]
        [Column(Member = "BackgroundColorID")]
        [Column(Member = "BackgroundGraphicID")]
        [Column(Member = "SensorTypeID")]
        [Column(Member = "DefaultOrientationID")]
        [Column(Member = "AlternateOrientationID")]
        [Column(Member = "LabelWidth")]
        [Column(Member = "RollWidth")]
        [Column(Member = "LabelLength")]
        [Column(Member = "DashSPOption")]
        [Column(Member = "DashSPSKU")]
        [Column(Member = "DashCOption")]
        [Column(Member = "DashCOnly")]
        [Column(Member = "DashCSKU")]
        [Column(Member = "DoubleDashSKU")]
        [Column(Member = "HeaderFooterColorID")]
        [Association(Member = "BackgroundColor", KeyMembers = "BackgroundColorID", RelatedEntityID = "Colors", RelatedKeyMembers = "Id")]
        [Association(Member = "BackgroundGraphic", KeyMembers = "BackgroundGraphicID", RelatedEntityID = "SupplyGraphics", RelatedKeyMembers = "Id")]
        public virtual IEntityTable<SupplyDTO> Supply
        {
            // BackgroundColorID joins to Colors.Id and BackgroundGraphicID joins to
            // SupplyGraphics.Id. HeaderFooterColorID is mapped only as a plain column, with no
            // association.
            get
            {
                return this.provider.GetTable<SupplyDTO>("Supply");
            }
        }

        /// <summary>
        /// Both the Colors and the Supply associations reference this table through its Id key.
        /// Graphic is its only other mapped column.
        /// </summary>
        [Table]
        [Column(Member = "Id", IsPrimaryKey = true)]
        [Column(Member = "Graphic")]
        public virtual IEntityTable<SupplyGraphicDTO> SupplyGraphics
        {
            get
            {
                return this.provider.GetTable<SupplyGraphicDTO>("SupplyGraphics");
            }
        }

    }
}
