/*
 * A manipulation chrome for line items with one handle at each end plus a rotation handle. It
 * takes the handles from its control template by part name and hooks them to the base class handle
 * events.
 */
namespace TalbeRia.Controls.Diagrams.Visuals
{
    using System.Windows;
    using System.Windows.Controls.Primitives;

    public class LineManipulationChrome : ManipulationChromeBase
    {
        static LineManipulationChrome()
        {
            // Makes WPF look up a theme style keyed to this type rather than to the base class, so
            // the template supplying the PART_ handles is the one applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LineManipulationChrome), new FrameworkPropertyMetadata(typeof(LineManipulationChrome)));
        }

        public Thumb LeftTopHandle { get; private set; }
        public Thumb RightBottomHandle { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as casts return null, rather than throwing, for a part that is missing from the
            // template or is not a Thumb.
            this.LeftTopHandle = this.GetTemplateChild("PART_LeftTopHandle") as Thumb;
            this.RightBottomHandle = this.GetTemplateChild("PART_RightBottomHandle") as Thumb;
            this.RotationHandle = this.GetTemplateChild("PART_RotationHandle") as Thumb;

            this.ResizeHandles = new Thumb[] { this.LeftTopHandle, this.RightBottomHandle };

            this.AttachHandleEvents(this.RotationHandle);

            foreach (var handle in this.ResizeHandles)
            {
                this.AttachHandleEvents(handle);
            }
        }
    }
}
