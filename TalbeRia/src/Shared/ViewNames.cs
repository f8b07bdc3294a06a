/*
 * Holds the names that identify the application's views, one static string per view, all set once
 * in the static constructor. Each name is fetched by number from EvRaOZ7YjfH6g9QeA9.mguOeX6KWt, so
 * the text is not visible here. Code that compares view names should use these fields rather than
 * string literals.
 */
using TWL4qSa9t8FWMgik5O;

namespace TalbeRia.Shared {
    public static class ViewNames {
        public static readonly string GettingStartedView;
        public static readonly string StartView;
        public static readonly string LibraryView;
        public static readonly string EditView;
        public static readonly string PrintPreviewView;
        public static readonly string SupplyOptionsView;
        public static readonly string CreateLabelView;
        public static readonly string WizardsView;
        public static readonly string CreateCustomSupplyView;
        public static readonly string AppVersionChangeLogView;
        /// <summary>
        /// Unlike the other names, this field is not readonly, so code outside this class can
        /// reassign it after the static constructor has run.
        /// </summary>
        public static string GenericLabelAssistantView;

        static ViewNames() {
            IK8ViYLTQMXu5ClR4B.jrwAxApI76g0iRKvjU.zOkOZrpzfJcbm();
            GettingStartedView = EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1090);
            StartView = EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1130);
            LibraryView = EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1152);
            EditView = EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1188);
            PrintPreviewView = EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1208);
            SupplyOptionsView = EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1244);
            CreateLabelView = EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1282);
            WizardsView = EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1316);
            CreateCustomSupplyView = EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1342);
            AppVersionChangeLogView = EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1390);
            GenericLabelAssistantView = EvRaOZ7YjfH6g9QeA9.mguOeX6KWt(1440);
        }
    }
}
