/*
 * Draws a scalable text item as curved text through a templated WPF control. The static
 * constructor points the default style key at this type, so the theme style for it supplies the
 * template. OnApplyTemplate then looks up the named parts of that template. The editor is limited
 * to one line. ResizeOnCurevd scales the curved text by the ratio of an old size to a new one.
 */
using TalbeRia.Core.Diagrams.Base;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using static System.Net.Mime.MediaTypeNames;
using TalbeRia.Controls.Diagrams.Containers;


namespace TalbeRia.Controls.Diagrams.Visuals
{
    public class ScalableCurvedTextShape : ScalableTextShape
    {
        /// <summary>
        /// These strings must match the x:Name values in the control template, or the lookups below
        /// return null.
        /// </summary>
        private static string PART_CurvedText = "curvedTextElement";
        private static string PART_PathText = "PathTextElement";

        private static string PART_GridHost = "GridHost";
        private static string PART_Canvas = "canvas";

        /// <summary>
        /// Null until OnApplyTemplate runs, and still null if the template lacks a part or the part
        /// has another type.
        /// </summary>
        public CurvedTextElement curvedTextElement;
        public Path PathTextElement;
        public Grid GridElement;
        public Canvas CanVasElement;


        static ScalableCurvedTextShape()
        {
            // Without this override the control would use the base class's default style and
            // template.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ScalableCurvedTextShape), new FrameworkPropertyMetadata(typeof(ScalableCurvedTextShape)));
        }

        #region Public Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ScalableCurvedTextShape"/> class.
        /// </summary>
        public ScalableCurvedTextShape(IScalableTextDiagramItem diagramItem) : base(diagramItem)
        {
           
            // The template's bindings resolve against the diagram item.
            this.DataContext = diagramItem;
            this.SizeChanged += ScalableCurvedTextShape_SizeChanged; ;
        }
        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The as casts yield null instead of throwing when a part is missing or of the wrong
            // type.
            this.curvedTextElement = this.GetTemplateChild(PART_CurvedText) as CurvedTextElement;
            this.PathTextElement = this.GetTemplateChild(PART_PathText) as Path;

            this.GridElement = this.GetTemplateChild(PART_GridHost) as Grid;
            this.CanVasElement = this.GetTemplateChild(PART_Canvas) as Canvas;
            
        }

        private void ScalableCurvedTextShape_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            


        }

        #region Protected Overrides Methods

        /// <summary>
        /// Creates the editor and disables multi-line input in its text box.
        /// </summary>
        protected override UIElement CreateEditor()
        {
            // This expects the base editor to be a Viewbox holding a TextBox; any other shape
            // makes result or editor null and throws on the next access.
            var result = base.CreateEditor() as Viewbox;
            var editor = (result.Child as TextBox);
            // With AcceptsReturn off, Enter does not insert a line break, so the curved text stays
            // on one line.
            editor.AcceptsReturn = false;
            return result;
        }
        #endregion



        #region Private Methods
        /// <summary>
        /// The scale is old size over new size, which offsets the change. For example, going from
        /// 200×100 to 400×100 gives a scale of 0.5 by 1. It returns early while the canvas has no
        /// usable width, that is zero or infinite.
        /// </summary>
        private void ResizeOnCurevd(Size oldValue, Size newValue)
        {
            if(CanVasElement.ActualWidth == 0 || CanVasElement.ActualWidth == double.PositiveInfinity) { return; }
            var ratioX = oldValue.Width / newValue.Width;
            var ratioY = oldValue.Height / newValue.Height;
            var ratioXYScaleTransform = new ScaleTransform(ratioX, ratioY);
            this.curvedTextElement.LayoutTransform = ratioXYScaleTransform;

            // Forces a layout pass at once so the canvas reflects the new transform before this
            // method returns.
            this.CanVasElement.UpdateLayout();
        }


        #endregion
    }
}
