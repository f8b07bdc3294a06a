/*
 * Builds a timestamp item from an item timestamp and a category name.
 */
using TalbeRia.App.EditModule.Models;
using TalbeRia.App.Model;
namespace TalbeRia.App.EditModule
{
	public interface ITimestampItemFactory
	{
		ITimestampItem Create(ItemTimestamp timestamp, string category);
	}
}
