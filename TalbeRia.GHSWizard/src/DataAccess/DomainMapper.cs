using TalbeRia.GHSWizard.DataAccess.Entities;
using TalbeRia.GHSWizard.Models;
using System.Drawing;
using System.Globalization;

namespace TalbeRia.GHSWizard.DataAccess
{
    /// <summary>
    /// Maps domain objects to DTO's for database transactions.
    /// </summary>
    public static class DomainMapper
    {
        /// <summary>
        /// Maps a data base entity to domain.
        /// </summary>
        /// <param name="dto">The DTO to transform.</param>
        /// <returns>An initiated domain object.</returns>
        public static Language ToDomain(this LanguageDTO dto)
            => new Language(dto.Id, dto.Code, dto.Name);

        /// <summary>
        /// Maps a domain language into a data base entity.
        /// </summary>
        /// <param name="language">The domain object to transform to a DTO.</param>
        /// <returns>An initiated DTO</returns>
        public static LanguageDTO ToDTO(this Language language)
            => new LanguageDTO(language.Id, language.Code, language.Name);

        /// <summary>
        /// Maps a data base entity to domain.
        /// </summary>
        /// <param name="dto">The DTO to transform.</param>
        /// <returns>An initiated domain object.</returns>
        public static Pictogram ToDomain(this PictogramDTO dto)
        {
            // Size is set only when both width and height are stored; a single stored dimension is
            // dropped and the result is null.
            SizeF? size = null;
            if (dto.PreferredWidth.HasValue && dto.PreferredHeight.HasValue)
                size = new SizeF(dto.PreferredWidth.Value, dto.PreferredHeight.Value);

            // Same rule as size: position needs both X and Y, otherwise it is null.
            PointF? position = null;
            if (dto.PreferredPositionX.HasValue && dto.PreferredPositionY.HasValue)
                position = new PointF(dto.PreferredPositionX.Value, dto.PreferredPositionY.Value);

            return new Pictogram(dto.Id, dto.DisplaySymbol, size, position);
        }

        /// <summary>
        /// Maps a domain pictogram into a data base entity.
        /// </summary>
        /// <param name="pictogram">The domain object to transform to a DTO.</param>
        /// <returns>An initiated DTO</returns>
        public static PictogramDTO ToDTO(this Pictogram pictogram)
            => new PictogramDTO(
                pictogram.Id, 
                pictogram.Symbol.Id, 
                pictogram.DisplaySymbolText, 
                pictogram.PreferredSize?.Width, 
                pictogram.PreferredSize?.Height, 
                pictogram.PrefferedPosition?.X, 
                pictogram.PrefferedPosition?.Y);

        /// <summary>
        /// Maps a data base entity to domain.
        /// </summary>
        /// <param name="dto">The DTO to transform.</param>
        /// <returns>An initiated domain object.</returns>
        public static Supplier ToDomain(this SupplierDTO dto)
            => new Supplier(
                dto.Id, 
                dto.Name, 
                dto.Address, 
                dto.Telephone, 
                dto.EmergencyContact, 
                dto.EmergencyTelephone);

        /// <summary>
        /// Maps a domain supplier into a data base entity.
        /// </summary>
        /// <param name="language">The domain object to transform to a DTO.</param>
        /// <returns>An initiated DTO</returns>
        public static SupplierDTO ToDTO(this Supplier language)
            => new SupplierDTO(
                language.Id, 
                language.Name, 
                language.Address, 
                language.Telephone, 
                language.EmergencyContact, 
                language.EmergencyTelephone);

        /// <summary>
        /// Maps a data base entity to domain.
        /// </summary>
        /// <param name="dto">The DTO to transform.</param>
        /// <returns>An initiated domain object.</returns>
        public static GhsTemplate ToDomain(this GhsTemplateDTO dto)
            => new GhsTemplate(
                dto.Id,
                dto.Template);

        /// <summary>
        /// Maps a domain template into a data base entity.
        /// </summary>
        /// <param name="template">The domain object to transform to a DTO.</param>
        /// <returns>An initiated DTO</returns>
        public static GhsTemplateDTO ToDTO(this GhsTemplate template)
            => new GhsTemplateDTO(
                template.Id,
                template.Template);

        /// <summary>
        /// Maps a data base entity to domain.
        /// </summary>
        /// <param name="dto">The DTO to transform.</param>
        /// <returns>An initiated domain object.</returns>
        public static GhsSupply ToDomain(this GhsSupplyTemplateDTO dto)
        {
            // One stored value serves as both sides, so pictograms are square; a stored 40 gives a
            // 40 x 40 size. ToDTO writes back only the width.
            SizeF? size = null;
            if (dto.PictogramSize.HasValue)
                size = new SizeF(dto.PictogramSize.Value, dto.PictogramSize.Value);

            // Each stored center text becomes a point, or null when empty; orientation, supply and
            // template ids in the record are not read here.
            return new GhsSupply(
                dto.Id,
                size,
                dto.TemplateDiamondCount,
                dto.PictogramBorder,
                StringToPoint(dto.Pictogram1Center),
                StringToPoint(dto.Pictogram2Center),
                StringToPoint(dto.Pictogram3Center),
                StringToPoint(dto.Pictogram4Center),
                StringToPoint(dto.Pictogram5Center));
        }

        /// <summary>
        /// Maps a domain supply into a data base entity.
        /// </summary>
        /// <param name="supply">The domain object to transform to a DTO.</param>
        /// <returns>An initiated DTO</returns>
        public static GhsSupplyTemplateDTO ToDTO(this GhsSupply supply)
            => new GhsSupplyTemplateDTO(
                supply.Id,
                supply.Supply.SKU,
                supply.Orientation.ID,
                supply.Template.Id,
                supply.TemplateDiamondCount,
                supply.PictogramBorder,
                supply.PictogramSize?.Width,
                supply.GetPictogramCenter(0)?.AsString(),
                supply.GetPictogramCenter(1)?.AsString(),
                supply.GetPictogramCenter(2)?.AsString(),
                supply.GetPictogramCenter(3)?.AsString(),
                supply.GetPictogramCenter(4)?.AsString());

        /// <summary>
        /// Maps a data base entity to domain.
        /// </summary>
        /// <param name="dto">The DTO to transform.</param>
        /// <returns>An initiated domain object.</returns>
        public static HazardCategoryText ToDomain(this HazardCategoryTextDTO dto)
            => new HazardCategoryText(
                dto.Id,
                dto.HazardCategoryId,
                dto.LanguageId,
                dto.HazardCategoryName);

        /// <summary>
        /// Maps a domain hazard category text into a data base entity.
        /// </summary>
        /// <param name="category">The domain object to transform to a DTO.</param>
        /// <returns>An initiated DTO</returns>
        public static HazardCategoryTextDTO ToDTO(this HazardCategoryText category)
            => new HazardCategoryTextDTO(
                category.Id,
                category.HazardCategoryId,
                category.LanguageId,
                category.HazardCategoryName);

        /// <summary>
        /// Maps a domain hazard class text into a data base entity.
        /// </summary>
        /// <param name="text">The domain object to transform to a DTO.</param>
        /// <returns>An initiated DTO</returns>
        public static HazardClassTextDTO ToDTO(this HazardClassText text)
            => new HazardClassTextDTO(
                text.Id, 
                text.HazardClassId, 
                text.LanguageId, 
                text.HazardClassName, 
                text.HazardClassFamily);

        /// <summary>
        /// Maps a data base entity to domain.
        /// </summary>
        /// <param name="dto">The DTO to transform.</param>
        /// <returns>An initiated domain object.</returns>
        public static HazardClassText ToDomain(this HazardClassTextDTO dto)
            => new HazardClassText(
                dto.Id, 
                dto.HazardClassId, 
                dto.LanguageId, 
                dto.HazardClassName, 
                dto.HazardClassFamily);

        public static HazardStatementTextDTO ToDTO(this HazardStatementText text)
            => new HazardStatementTextDTO(
                text.Id, 
                text.HazardStatementID, 
                text.LanguageId, 
                text.Text);

        public static HazardStatementText ToDomain(this HazardStatementTextDTO dto)
            => new HazardStatementText(
                dto.Id, 
                dto.HazardStatementID, 
                dto.LanguageId, 
                dto.Text);

        public static PrecautionaryStatementTextDTO ToDTO(this PrecautionaryStatementText text)
            => new PrecautionaryStatementTextDTO(
                text.Id, 
                text.PrecautionaryStatementID, 
                text.LanguageId, 
                text.Text);


        public static PrecautionaryStatementText ToDomain(this PrecautionaryStatementTextDTO dto)
            => new PrecautionaryStatementText(
                dto.Id, 
                dto.PrecautionaryStatementID, 
                dto.LanguageId, 
                dto.Text);

        public static ProductPrecautionaryStatementTextDTO ToDTO(this AdditionalPrecautionaryStatementText text)
            => new ProductPrecautionaryStatementTextDTO(
                text.PrecautionaryStatementID, 
                text.LanguageId, 
                text.ProductID, 
                text.Text, 
                text.PlaceholderIndex);

        public static AdditionalPrecautionaryStatementText ToDomain(this ProductPrecautionaryStatementTextDTO dto)
            => new AdditionalPrecautionaryStatementText(
                dto.PrecautionaryStatementID, 
                dto.LanguageID, 
                dto.ProductID, 
                dto.Text, 
                dto.PlaceholderIndex);

        public static SignalWordTextDTO ToDTO(this SignalWordText text)
            => new SignalWordTextDTO(
                text.Id, 
                text.SignalWordId, 
                text.LanguageId, 
                text.SignalWord);

        public static SignalWordText ToDomain(this SignalWordTextDTO dto)
            => new SignalWordText(
                dto.Id, 
                dto.SignalWordId, 
                dto.LanguageId, 
                dto.SignalWord);

        /// <summary>
        /// Dates are stored as Windows file time, a 64-bit count of 100-nanosecond ticks since 1601
        /// UTC, converted from local time. A null date or supplier stays null in the record.
        /// </summary>
        public static ProductDTO ToDTO(this Product product)
            => new ProductDTO(
                product.ID,
                product.CASNumber?.ToString(),
                product.Identifier,
                product.Name,
                product.Supplier?.Id,
                product.SDS.RevisionNumber,
                product.SDS.RevisionDate?.ToFileTime(),
                product.SDS.CreationDate?.ToFileTime(),
                product.SDS.Document);

        public static Product ToDomain(this ProductDTO dto)
        {
            // FromFileTime returns local time, matching ToFileTime in ToDTO, so a round trip on
            // the same machine keeps the wall-clock value.
            var revisionTime = dto.SDSRevisionDate == null ? null : (System.DateTime?)System.DateTime.FromFileTime(dto.SDSRevisionDate.Value);
            var creationTime = dto.SDSCreationDate == null ? null : (System.DateTime?)System.DateTime.FromFileTime(dto.SDSCreationDate.Value);
            var sds = new Sds(dto.SDSRevisionNumber, revisionTime, creationTime, dto.SDSDocument);
            // Null and empty CAS text both map to no CAS number. The record's supplier id is not
            // used, so the product comes back without a supplier.
            return new Product(dto.Id, string.IsNullOrEmpty(dto.CASNumber) ? null : new CasNumber(dto.CASNumber), dto.Name, dto.Identifier, sds);
        }

        /// <summary>
        /// Signal word and hazard statement are optional and stored as null ids; the hazard class
        /// is required.
        /// </summary>
        public static HazardCategoryDTO ToDTO(this HazardCategory category)
            => new HazardCategoryDTO(
                category.ID, 
                category.HazardClass.ID, 
                category.SignalWord?.ID, 
                category.HazardStatement?.HazardStatementID);

        /// <summary>
        /// Only the id is restored; class, signal word and statement ids in the record are not read
        /// here.
        /// </summary>
        public static HazardCategory ToDomain(this HazardCategoryDTO dto)
            => new HazardCategory(dto.Id);

        public static HazardClassDTO ToDTO(this HazardClass hazardClass)
            => new HazardClassDTO(
                hazardClass.ID, 
                hazardClass.Code);

        public static HazardClass ToDomain(this HazardClassDTO dto)
            => new HazardClass(dto.Id, dto.HazardClassCode);

        public static HazardStatementDTO ToDTO(this HazardStatement statement)
            => new HazardStatementDTO(
                statement.HazardStatementID, 
                statement.HazardStatementCode);

        public static HazardStatement ToDomain(this HazardStatementDTO dto)
            => new HazardStatement(dto.Id, dto.Code);

        public static PrecautionaryStatementDTO ToDTO(this PrecautionaryStatement statement)
            => new PrecautionaryStatementDTO(
                statement.PrecautionaryStatementID, 
                statement.PrecautionaryStatementCode, 
                statement.NeedsAdditionalText);


        public static PrecautionaryStatement ToDomain(this PrecautionaryStatementDTO dto)
            => new PrecautionaryStatement(dto.Id, dto.Code, dto.NeedsAdditionalText);

        public static SignalWordDTO ToDTO(this SignalWord signalWord)
            => new SignalWordDTO(signalWord.ID, signalWord.Precedence);

        public static SignalWord ToDomain(this SignalWordDTO dto)
            => new SignalWord(dto.Id, dto.Precedence);

        /// <summary>
        /// Reads "x,y" written by AsString with invariant culture, so "12.5,30" gives (12.5, 30)
        /// whatever the user's locale. Null or empty text means no point. Text with no comma or a
        /// non-number throws.
        /// </summary>
        private static PointF? StringToPoint(string pointText)
        {
            if (string.IsNullOrEmpty(pointText))
                return null;

            var split = pointText.Split(new char[] { ',' });

            var x = float.Parse(split[0], CultureInfo.InvariantCulture);
            var y = float.Parse(split[1], CultureInfo.InvariantCulture);

            return new PointF(x, y);
        }

        /// <summary>
        /// Invariant culture keeps the dot as decimal separator, so the comma used between X and Y
        /// can't be confused with a decimal comma.
        /// </summary>
        private static string AsString(this PointF point)
            => $"{point.X.ToString(CultureInfo.InvariantCulture)},{point.Y.ToString(CultureInfo.InvariantCulture)}";

    }
}
