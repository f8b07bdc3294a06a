using JetBrains.Annotations;
using TalbeRia.Core.Diagrams.Documents;
using Telerik.Windows.Documents.Model;

namespace TalbeRia.Controls.Diagrams.Visuals.Telerik
{
	/// <inheritdoc />
	public class RadLineBreakModel : LineBreakModel, IRadInlineModel
	{
		/// <summary>
		/// Builds the element from properties.
		/// </summary>
		/// <returns>
		///     The built <see cref="T:Telerik.Windows.Documents.Model.Inline" />.
		/// </returns>
		/// <param name="inlines"></param>
		[NotNull]
		public Inline Build([NotNull] InlineCollection inlines)
		{
			// Every build adds a new line break at the end of the collection; no position is
			// tracked, so a break is never moved or removed later.
			var @break = new Break(BreakType.LineBreak);
			inlines.Add(@break);

			return @break;
		}
	}
}
