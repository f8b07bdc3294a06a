/*
 * A concrete selection chrome that finds its nine handles by name in the applied template and
 * connects them to the drag relay in ManipulationChromeBase. The eight resize thumbs are collected
 * into ResizeHandles and the rotation thumb goes into RotationHandle. Drags on any of them then
 * come out through the base class's HandleDrag events.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TalbeRia.Controls.Diagrams.Visuals
{
    public class ManipulationChrome : ManipulationChromeBase
    {
        static ManipulationChrome()
        {
            // Makes the control use the theme style keyed by ManipulationChrome, which is where
            // the PART_ handles are looked up.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ManipulationChrome),
              new FrameworkPropertyMetadata(typeof(ManipulationChrome)));
        }

        public Thumb LeftTopHandle { get; private set; }
        public Thumb CenterTopHandle { get; private set; }
        public Thumb RightTopHandle { get; private set; }
        public Thumb RightCenterHandle { get; private set; }
        public Thumb RightBottomHandle { get; private set; }
        public Thumb CenterBottomHandle { get; private set; }
        public Thumb LeftBottomHandle { get; private set; }
        public Thumb LeftCenterHandle { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            LeftTopHandle = GetTemplateChild("PART_LeftTopHandle") as Thumb;
            CenterTopHandle = GetTemplateChild("PART_CenterTopHandle") as Thumb;
            RightTopHandle = GetTemplateChild("PART_RightTopHandle") as Thumb;
            RightCenterHandle = GetTemplateChild("PART_RightCenterHandle") as Thumb;
            RightBottomHandle = GetTemplateChild("PART_RightBottomHandle") as Thumb;
            CenterBottomHandle = GetTemplateChild("PART_CenterBottomHandle") as Thumb;
            LeftBottomHandle = GetTemplateChild("PART_LeftBottomHandle") as Thumb;
            LeftCenterHandle = GetTemplateChild("PART_LeftCenterHandle") as Thumb;
            RotationHandle = GetTemplateChild("PART_RotationHandle") as Thumb;

            // This order fixes the indices that consumers see: 0 is top-left, 2 is top-right, 4 is
            // bottom-right and 6 is bottom-left.
            ResizeHandles = new[]
            {
                LeftTopHandle,
                CenterTopHandle,
                RightTopHandle,
                RightCenterHandle,
                RightBottomHandle,
                CenterBottomHandle,
                LeftBottomHandle,
                LeftCenterHandle
            };

            // Each part must exist in the template as a Thumb, because a missing part becomes null
            // and AttachHandleEvents subscribes to it without a check.
            AttachHandleEvents(RotationHandle);

            foreach (var handle in ResizeHandles)
            {
                AttachHandleEvents(handle);
            }
        }
    }
}
