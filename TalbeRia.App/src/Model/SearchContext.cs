/*
 * Lists the search scopes: everything, or only the current category.
 */
namespace TalbeRia.App.Model
{
    public enum SearchContext
    {
        All,
        CurrentCategory
    }
}
