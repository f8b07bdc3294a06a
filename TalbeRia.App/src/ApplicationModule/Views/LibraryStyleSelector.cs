/*
 * Chooses a container style for library tree items: template entries get ItemStyle, directory
 * entries at depth 1 get TopLevelFolderStyle, and deeper directories get FolderStyle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TalbeRia.Infrastructure.Model;


namespace TalbeRia.App.ApplicationModule.Views
{
    public class LibraryStyleSelector : StyleSelector
    {
        public Style ItemStyle {get; set;}
        public Style FolderStyle {get; set;}
        public Style TopLevelFolderStyle { get; set; }


        /// <summary>
        /// Selects the correct style depending on the Type of ViewTemplate
        /// </summary>
        /// <param name="item"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is LabelLibraryTemplateEntry)
                return ItemStyle;
            else if (item is LabelLibraryDirectoryEntry)
            {
                // Any other depth, including 0, uses FolderStyle; items of other types fall to the
                // base selector, which returns null.
                if ((item as LabelLibraryDirectoryEntry).Depth == 1)
                    return TopLevelFolderStyle;
                else
                    return FolderStyle;
            }
            return base.SelectStyle(item, container);
        }
    }
}
