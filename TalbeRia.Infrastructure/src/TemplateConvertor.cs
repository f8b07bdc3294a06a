/*
 * Picks a printer supply for an older label template and converts that template into a new one
 * whose colours are bound to ribbon and supply-background fields. The constructor starts loading
 * supply categories asynchronously and returns at once. A continuation later fills the category
 * and supply fields that the Suggest methods read, so those fields are null until the load
 * finishes. SuggestSupply routes by supply type. One path matches titled labels by width. The
 * other classifies the template's directory and file name as loose film or continuous thermal,
 * derives an option name from them, and then matches supplies by width and length. ConvertTemplate
 * works on its own and does not read the loaded supply fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Printing;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Infrastructure.Model;

namespace TalbeRia.Infrastructure
{
  public class TemplateConvertor : ITemplateConvertor
  {
    private IPrinterManagementService printerManagementService;

    private IDiagramItemFactory itemFactory;

    private ISymbolFactory symbolFactory;

    private IxtaVexManagementService labelManagementService;

    /// <summary>
    /// Applied to the template's directory name in SuggestTitledLabel; when it matches, group 1 is
    /// parsed as an invariant-culture decimal that replaces ActualWidth.
    /// </summary>
    private static readonly Regex LongestSideRegex = new Regex(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4272));

    /// <summary>
    /// Group 1 is parsed as an int stock number, which is formatted into the loose-film option
    /// name; the directory name is tried before the file name.
    /// </summary>
    private static readonly Regex StockNumberRegex = new Regex(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4302));

    /// <summary>
    /// Applied to the full file name in SuggestContinuousThermal; group 1 overrides the width and
    /// group 2 overrides the length.
    /// </summary>
    private static readonly Regex LooseFilmRegex = new Regex(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4344));

    /// <summary>
    /// These category and supply fields are written only by the constructor continuation, so each
    /// stays null until GetAvailableSupplyCategories completes.
    /// </summary>
    private IReadOnlyCollection<SupplyCategory> availableCategories;

    private SupplyCategory titledLabelsCategory;

    private SupplyCategory looseFilmCategory;

    private SupplyCategory continuousThermalCategory;

    /// <summary>
    /// SelectMany is deferred, so this query re-reads every category's AvailableSupplies each time
    /// it is enumerated.
    /// </summary>
    private IEnumerable<SupplyInfo> allSupplies;

    /// <summary>
    /// Keeps only supplies whose Option ID is 51; a null Option gives null, which never equals 51.
    /// </summary>
    private IEnumerable<SupplyInfo> titledLabelSupplies;

    private IEnumerable<SupplyInfo> looseFilmSupplies;

    private IEnumerable<SupplyInfo> continuousThermalSupplies;

    public TemplateConvertor(IPrinterManagementService printerManagementService, IDiagramItemFactory itemFactory, ISymbolFactory symbolFactory, IxtaVexManagementService labelManagementService)
    {
      this.printerManagementService = printerManagementService;
      this.itemFactory = itemFactory;
      this.symbolFactory = symbolFactory;
      this.labelManagementService = labelManagementService;
      // The continuation runs after the task finishes and reads a.Result, which rethrows as an
      // AggregateException if the load faulted; that exception surfaces on the continuation task,
      // not in the constructor.
      printerManagementService.GetAvailableSupplyCategories().ContinueWith(delegate(Task<IReadOnlyCollection<SupplyCategory>> a)
      {
        availableCategories = a.Result;
        // Single needs exactly one category name containing the substring, compared
        // case-insensitively; zero or several matches throw. The same applies to the next two
        // categories.
        titledLabelsCategory = a.Result.Single((SupplyCategory c) => c.Name.IndexOf(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(22852), StringComparison.InvariantCultureIgnoreCase) >= 0);
        looseFilmCategory = a.Result.Single((SupplyCategory c) => c.Name.IndexOf(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(22884), StringComparison.InvariantCultureIgnoreCase) >= 0);
        continuousThermalCategory = a.Result.Single((SupplyCategory c) => c.Name.IndexOf(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(22894), StringComparison.InvariantCultureIgnoreCase) >= 0);
        allSupplies = a.Result.SelectMany((SupplyCategory c) => c.AvailableSupplies);
        titledLabelSupplies = titledLabelsCategory.AvailableSupplies.Where((SupplyInfo c) => c.Option?.ID == 51)
          .ToArray();
        // IndexOf returning -1 means the SKU lacks the substring, so only those SKUs are kept;
        // ToArray fixes the list at load time.
        looseFilmSupplies = looseFilmCategory.AvailableSupplies.Where((SupplyInfo c) => c.SKU.IndexOf(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(22920), StringComparison.InvariantCultureIgnoreCase) == -1)
          .ToArray();
        continuousThermalSupplies = continuousThermalCategory.AvailableSupplies.ToArray();
      });
    }

    /// <summary>
    /// Every supply type except PharmacyFilm goes to the name-based thermal matching; PharmacyFilm
    /// goes to the titled-label width match with a fixed option name.
    /// </summary>
    public SupplyInfo SuggestSupply(TacLabelTemplate templateInfo)
    {
      if (templateInfo.SupplyType != SupplyType.PharmacyFilm)
      {
        return SuggestPharmacyThermal(templateInfo);
      }
      return SuggestTitledLabel(templateInfo, titledLabelsCategory, titledLabelSupplies, aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(3950));
    }

    public BrarelioLabelTemplate ConvertTemplate(TacLabelTemplate template, SupplyInfo supply, RibbonInfo ribbon, PageOrientation orientation)
    {
      // The query is deferred and is evaluated again by both Any and Single.
      IEnumerable<IDiagramLayer> source = from c in template.DiagramDocument.Layers
        where !c.IsEnabled
        select c;
      if (source.Any())
      {
        // Single throws when more than one layer is disabled, so the code only handles a document
        // with zero or one disabled layer. The removal changes the passed template's document in
        // place before that document is handed to CreateNew.
        template.DiagramDocument.RemoveLayer(source.Single());
      }
      decimal? num;
      // Only a continuous-sensor supply passes the template's ActualLength; any other sensor type
      // passes null.
      if (supply.SensorType != SensorType.Continuous)
      {
        num = null;
      }
      else
      {
        decimal actualLength = template.ActualLength;
        num = actualLength;
      }
      decimal? actualLength2 = num;
      string title = template.Title.Replace(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(3964), aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(3976));
      BrarelioLabelTemplate brarelioLabelTemplate = labelManagementService.CreateNew(supply, ribbon, actualLength2, orientation, title, template.DiagramDocument);
      // Only items on the first remaining layer are processed, and items that are not
      // IFieldBindingTarget are skipped. First throws if the document has no layers left.
      IFieldBindingTarget[] array = template.DiagramDocument.Layers.First().Items.OfType<IFieldBindingTarget>().ToArray();
      foreach (IFieldBindingTarget fieldBindingTarget in array)
      {
        Field ribbonField = brarelioLabelTemplate.RibbonField;
        Field supplyBackgroundColorField = brarelioLabelTemplate.SupplyBackgroundColorField;
        // Each item is handled by the first interface branch it matches, because every branch ends
        // with continue or with the end of the loop body. An item implementing several of these
        // interfaces therefore gets only one branch's bindings.
        if (fieldBindingTarget is IScalableTextDiagramItem)
        {
          IScalableTextDiagramItem scalableTextDiagramItem = fieldBindingTarget as IScalableTextDiagramItem;
          // Colours are compared by ARGB value, so only fully opaque black (ToArgb of Color.Black)
          // matches; a semi-transparent black or a near-black stays unbound.
          if (scalableTextDiagramItem.TextColor.ToArgb() == Color.Black.ToArgb())
          {
            fieldBindingTarget.BindPropertyToField(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(3990), ribbonField);
          }
          // A null border colour lifts to a null int, and the HasValue test below then rejects it,
          // so items without a border are never bound.
          int? num2 = (scalableTextDiagramItem.BorderColor.HasValue ? new int?(scalableTextDiagramItem.BorderColor.GetValueOrDefault().ToArgb()) : ((int?)null));
          int argb = Color.Black.ToArgb();
          if (num2.GetValueOrDefault() == argb && num2.HasValue)
          {
            fieldBindingTarget.BindPropertyToField(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4012), ribbonField);
          }
          num2 = (scalableTextDiagramItem.BorderColor.HasValue ? new int?(scalableTextDiagramItem.BorderColor.GetValueOrDefault().ToArgb()) : ((int?)null));
          int argb2 = Color.White.ToArgb();
          if (num2.GetValueOrDefault() == argb2 && num2.HasValue)
          {
            // A white border is cleared rather than bound, which changes the source item itself.
            // Black and white are distinct values, so at most one of the two border branches
            // applies.
            scalableTextDiagramItem.BorderColor = null;
          }
          continue;
        }
        if (fieldBindingTarget is IParagraphDiagramItem)
        {
          IParagraphDiagramItem paragraphDiagramItem = fieldBindingTarget as IParagraphDiagramItem;
          // Paragraphs bind the text colour property to the ribbon field whatever their colour,
          // unlike scalable text, which binds only when its text is black.
          fieldBindingTarget.BindPropertyToField(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(3990), ribbonField);
          int? num3 = (paragraphDiagramItem.BorderColor.HasValue ? new int?(paragraphDiagramItem.BorderColor.GetValueOrDefault().ToArgb()) : ((int?)null));
          int argb3 = Color.Black.ToArgb();
          if (num3.GetValueOrDefault() == argb3 && num3.HasValue)
          {
            fieldBindingTarget.BindPropertyToField(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4012), ribbonField);
          }
          num3 = (paragraphDiagramItem.BorderColor.HasValue ? new int?(paragraphDiagramItem.BorderColor.GetValueOrDefault().ToArgb()) : ((int?)null));
          int argb4 = Color.White.ToArgb();
          if (num3.GetValueOrDefault() == argb4 && num3.HasValue)
          {
            paragraphDiagramItem.BorderColor = null;
          }
          continue;
        }
        if (fieldBindingTarget is IGeometryDiagramItem)
        {
          IGeometryDiagramItem geometryDiagramItem = fieldBindingTarget as IGeometryDiagramItem;
          // For a geometry item, a black background binds to the ribbon field and a white
          // background binds to the supply background field; any other colour is left unbound.
          int? num4 = (geometryDiagramItem.Background.HasValue ? new int?(geometryDiagramItem.Background.GetValueOrDefault().ToArgb()) : ((int?)null));
          int argb5 = Color.Black.ToArgb();
          if (num4.GetValueOrDefault() == argb5 && num4.HasValue)
          {
            fieldBindingTarget.BindPropertyToField(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4038), ribbonField);
          }
          num4 = (geometryDiagramItem.Background.HasValue ? new int?(geometryDiagramItem.Background.GetValueOrDefault().ToArgb()) : ((int?)null));
          int argb6 = Color.White.ToArgb();
          if (num4.GetValueOrDefault() == argb6 && num4.HasValue)
          {
            fieldBindingTarget.BindPropertyToField(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4038), supplyBackgroundColorField);
          }
          num4 = (geometryDiagramItem.BorderColor.HasValue ? new int?(geometryDiagramItem.BorderColor.GetValueOrDefault().ToArgb()) : ((int?)null));
          int argb7 = Color.Black.ToArgb();
          if (num4.GetValueOrDefault() == argb7 && num4.HasValue)
          {
            fieldBindingTarget.BindPropertyToField(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4012), ribbonField);
          }
          // A black border binds whatever the thickness, but a white border binds only when the
          // thickness is above zero. A NaN thickness also fails this test and skips the
          // white-border binding.
          if (!(geometryDiagramItem.BorderThickness > 0f))
          {
            continue;
          }
          num4 = (geometryDiagramItem.BorderColor.HasValue ? new int?(geometryDiagramItem.BorderColor.GetValueOrDefault().ToArgb()) : ((int?)null));
          int argb8 = Color.White.ToArgb();
          if (num4.GetValueOrDefault() == argb8 && num4.HasValue)
          {
            fieldBindingTarget.BindPropertyToField(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4012), supplyBackgroundColorField);
          }
        }
        else if (fieldBindingTarget is IBarcodeDiagramItem)
        {
          // Barcodes always bind this property to the ribbon field, with no colour check.
          fieldBindingTarget.BindPropertyToField(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4062), ribbonField);
        }
      }
      return brarelioLabelTemplate;
    }

    private SupplyInfo SuggestTitledLabel(TacLabelTemplate labelInfo, SupplyCategory category, IEnumerable<SupplyInfo> supplies, string type)
    {
      // Guards supplies still unset by the constructor continuation.
      if (supplies == null)
      {
        return null;
      }
      decimal width = labelInfo.ActualWidth;
      // The width override comes from the directory part of the path only, never from the file
      // name.
      Match match = LongestSideRegex.Match(Path.GetDirectoryName(labelInfo.Filename));
      if (match.Success)
      {
        // The invariant culture makes "." the decimal separator whatever the user's locale; text
        // that is not a number throws FormatException.
        width = decimal.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
      }
      // First tries an exact width match together with the option name. If none is found, it falls
      // back to the first titled supply, so the result is non-null whenever that list is
      // non-empty.
      return supplies.FirstOrDefault((SupplyInfo c) => c.Dimensions.Width == width && c.Option?.Name == type) ?? supplies.FirstOrDefault();
    }

    /// <summary>
    /// Serves both loose film and continuous supplies and returns null only when the category is
    /// unset or neither dimension order matches. For example, with width 1 and length 3, a
    /// landscape template first looks for a supply of width 3 and length 1, then for width 1 and
    /// length 3.
    /// </summary>
    private SupplyInfo SuggestContinuousThermal(TacLabelTemplate labelInfo, SupplyCategory category, IEnumerable<SupplyInfo> supplies, string type)
    {
      if (category == null)
      {
        return null;
      }
      decimal labelWidth = labelInfo.ActualWidth;
      decimal labelLength = labelInfo.ActualLength;
      Match match = LooseFilmRegex.Match(labelInfo.Filename);
      if (match.Success)
      {
        labelWidth = decimal.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
        labelLength = decimal.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
      }
      decimal l = ((labelInfo.Orientation == PageOrientation.Landscape) ? labelLength : labelWidth);
      decimal num = ((labelInfo.Orientation == PageOrientation.Landscape) ? labelWidth : labelLength);
      IEnumerable<SupplyInfo> source = supplies.Where((SupplyInfo c) => c.Option?.Name == type);
      // Decimal equality ignores scale, so a parsed 3.0 matches a supply width of 3. Supplies are
      // first filtered by option name, and the orientation-swapped order is tried before the
      // file's own order.
      return source.FirstOrDefault((SupplyInfo c) => c.Dimensions.Width == l && c.Dimensions?.Length == num) ?? source.FirstOrDefault((SupplyInfo c) => c.Dimensions.Width == labelWidth && c.Dimensions?.Length == labelLength);
    }

    /// <summary>
    /// Loose film is tested before continuous, so a name that matches both is treated as loose
    /// film. When neither matches, or the matching supply list is not yet loaded, the first
    /// loose-film supply is returned instead.
    /// </summary>
    private SupplyInfo SuggestPharmacyThermal(TacLabelTemplate labelInfo)
    {
      SupplyCategory category = null;
      IEnumerable<SupplyInfo> supplies = null;
      string type = null;
      string directoryName = Path.GetDirectoryName(labelInfo.Filename);
      if (IsLooseFilm(directoryName) || IsLooseFilm(labelInfo.Filename))
      {
        category = looseFilmCategory;
        supplies = looseFilmSupplies;
        // Stays 0 when neither the directory nor the file name holds a stock number, so the option
        // name is formatted with 0.
        int num = 0;
        if (StockNumberRegex.IsMatch(directoryName))
        {
          // int.Parse uses the current culture and throws on digits beyond the int range.
          num = int.Parse(StockNumberRegex.Match(directoryName).Groups[1].Value);
        }
        else if (StockNumberRegex.IsMatch(labelInfo.Filename))
        {
          num = int.Parse(StockNumberRegex.Match(labelInfo.Filename).Groups[1].Value);
        }
        type = string.Format(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4086), num);
      }
      else if (IsContinuous(directoryName) || IsContinuous(labelInfo.Filename))
      {
        category = continuousThermalCategory;
        supplies = continuousThermalSupplies;
        // The first keyword found in either the directory or the file name decides the type. The
        // four keywords are the same ones IsContinuous tests, so reaching this chain always sets a
        // type.
        if (directoryName.IndexOf(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4112), StringComparison.InvariantCultureIgnoreCase) >= 0 || labelInfo.Filename.IndexOf(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4112), StringComparison.InvariantCultureIgnoreCase) >= 0)
        {
          type = aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4130);
        }
        else if (directoryName.IndexOf(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4148), StringComparison.InvariantCultureIgnoreCase) >= 0 || labelInfo.Filename.IndexOf(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4148), StringComparison.InvariantCultureIgnoreCase) >= 0)
        {
          type = aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4164);
        }
        else if (directoryName.IndexOf(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4194), StringComparison.InvariantCultureIgnoreCase) >= 0 || labelInfo.Filename.IndexOf(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4194), StringComparison.InvariantCultureIgnoreCase) >= 0)
        {
          type = aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4210);
        }
        else if (directoryName.IndexOf(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4226), StringComparison.InvariantCultureIgnoreCase) >= 0 || labelInfo.Filename.IndexOf(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4226), StringComparison.InvariantCultureIgnoreCase) >= 0)
        {
          type = aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4244);
        }
      }
      if (supplies != null)
      {
        return SuggestContinuousThermal(labelInfo, category, supplies, type);
      }
      // Returns null when the loose-film category has not been loaded yet.
      return looseFilmCategory?.AvailableSupplies.FirstOrDefault();
    }

    /// <summary>
    /// Returns true when any of four substrings appears, compared case-insensitively, and these are
    /// the keywords the type chain checks. A null string throws NullReferenceException.
    /// </summary>
    private static bool IsContinuous(string s)
    {
      if (s.IndexOf(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4112), StringComparison.InvariantCultureIgnoreCase) < 0 && s.IndexOf(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4148), StringComparison.InvariantCultureIgnoreCase) < 0 && s.IndexOf(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4194), StringComparison.InvariantCultureIgnoreCase) < 0)
      {
        return s.IndexOf(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4226), StringComparison.InvariantCultureIgnoreCase) >= 0;
      }
      return true;
    }

    /// <summary>
    /// Matches on a single substring, compared case-insensitively, and is tried on the directory
    /// name before the full file name.
    /// </summary>
    private static bool IsLooseFilm(string s)
    {
      return s.IndexOf(aSk9JYOEh7EBOpRJoG.F8j8QoenZtCxSadyhy.GYowO7y3cY(4262), StringComparison.InvariantCultureIgnoreCase) >= 0;
    }
  }
}
