/*
 * Declares a store that keeps timestamp items under named categories and offers a recent and a
 * popular view of each category.
 */
using System.Collections.Generic;
using TalbeRia.App.EditModule.Models;
namespace TalbeRia.App.EditModule
{
	public interface IPersistanceService
	{
		bool RegisterCategory(string name, int maxRecentCount, int maxPopularCount);

		IReadOnlyCollection<PersistanceCategory> Categories { get; }

		bool AddItem(string category, ITimestampItem item);

		IEnumerable<ITimestampItem> GetRecentView(string category);

		IEnumerable<ITimestampItem> GetPopularView(string category);
	}
}
