/*
 * Lets the user pick one of nine origin points, laid out as a three-by-three grid of radio buttons
 * with coordinates 0, 0.5 and 1 on each axis. OnApplyTemplate fills two dictionaries that map each
 * point to its template RadioButton and back, then checks the button for the current Origin.
 * Setting Origin checks the matching button, and checking a button writes its point to Origin
 * through OnChecked. When IsReadOnly is true, the Checked handlers are removed and the buttons
 * stop receiving mouse input, so Origin can then change only from code.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TalbeRia.Controls
{
    /// <summary>
    /// Represents a simple controlling for the location of the label print origin compare to the row.
    /// </summary>
    /// <seealso cref="Control" />
    public class OriginSelector : Control
    {
        /// <summary>
        /// Identifies the <see cref="Origin" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty OriginProperty =
            DependencyProperty.Register(
                nameof(Origin),
                typeof(Point),
                typeof(OriginSelector),
                new PropertyMetadata(OriginChanged));

        /// <summary>
        /// Identifies the <see cref="IsReadOnly" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register(
                nameof(IsReadOnly),
                typeof(bool),
                typeof(OriginSelector),
                new PropertyMetadata(
                    default(bool),
                    IsReadOnlyChanged));

        /// <summary>
        /// Maps each point to its button; lookups use exact Point equality, so only the nine option
        /// coordinates find a button, and any other Origin leaves the current check state alone.
        /// </summary>
        private readonly Dictionary<Point, RadioButton> _origtinToOptionsMap;

        /// <summary>
        /// Reverse map, built in OnApplyTemplate, that lets OnChecked translate the clicked button
        /// back to its point.
        /// </summary>
        private readonly Dictionary<RadioButton, Point> _optionsToOriginMap;

        /// <summary>
        /// A fresh GUID per instance gives the nine buttons their own radio group, so two selectors
        /// in the same window do not uncheck each other's buttons.
        /// </summary>
        private readonly string _groupName;

        /// <summary>
        /// A collection of available point where you can locate the print origin.
        /// </summary>
        private static readonly Point[] Options =
        {
             // top
             new Point(0,   0),
             new Point(0.5, 0),
             new Point(1,   0),
             // middle
             new Point(0,   0.5),
             new Point(0.5, 0.5),
             new Point(1,   0.5),
             // bottom
             new Point(0,   1),
             new Point(0.5, 1),
             new Point(1,   1)
        };

        static OriginSelector()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(OriginSelector),
                new FrameworkPropertyMetadata(typeof(OriginSelector)));
        }

        public OriginSelector()
        {
            _origtinToOptionsMap = new Dictionary<Point, RadioButton>(9);
            _optionsToOriginMap = new Dictionary<RadioButton, Point>(9);

            _groupName = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Returns the shared static array itself rather than a copy.
        /// </summary>
        public static Point[] AvailableOrigins => Options;

        /// <summary>
        /// Gets or sets the point of the print origin compare to the row. Available values are limited by <see cref="AvailableOrigins" />.
        /// </summary>
        /// <value>
        /// The origin of the print target compare to the row.
        /// </value>
        public Point Origin
        {
            get => (Point)GetValue(OriginProperty);
            set => SetValue(OriginProperty, value);
        }

        /// <summary>
        /// Indicates whether the <see cref="Origin" /> property is changeable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if it cannot change; otherwise, <c>false</c>.
        /// </value>
        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must provide all nine named RadioButton parts; each key matches an
            // entry of Options.
            _origtinToOptionsMap.Add(new Point(0, 0), GetTemplateChild("PART_TopLeft") as RadioButton);
            _origtinToOptionsMap.Add(new Point(0.5, 0), GetTemplateChild("PART_TopMiddle") as RadioButton);
            _origtinToOptionsMap.Add(new Point(1, 0), GetTemplateChild("PART_TopRight") as RadioButton);

            _origtinToOptionsMap.Add(new Point(0, 0.5), GetTemplateChild("PART_MiddleLeft") as RadioButton);
            _origtinToOptionsMap.Add(new Point(0.5, 0.5), GetTemplateChild("PART_MiddleMiddle") as RadioButton);
            _origtinToOptionsMap.Add(new Point(1, 0.5), GetTemplateChild("PART_MiddleRight") as RadioButton);

            _origtinToOptionsMap.Add(new Point(0, 1), GetTemplateChild("PART_BottomLeft") as RadioButton);
            _origtinToOptionsMap.Add(new Point(0.5, 1), GetTemplateChild("PART_BottomMiddle") as RadioButton);
            _origtinToOptionsMap.Add(new Point(1, 1), GetTemplateChild("PART_BottomRight") as RadioButton);

            // Runs before BindEvents, so checking the initial button does not raise OnChecked and
            // write Origin back.
            UpdateOrigin();

            foreach (var kvp in _origtinToOptionsMap)
            {
                // Sharing the group name makes checking one button uncheck the other eight.
                kvp.Value.GroupName = _groupName;

                _optionsToOriginMap.Add(kvp.Value, kvp.Key);
            }

            // Applies the current IsReadOnly state here, because IsReadOnlyChanged may have run
            // before the buttons existed and found an empty map.
            if (IsReadOnly)
            {
                UnbindEvents();
            }
            else
            {
                BindEvents();
            }
        }

        /// <summary>
        /// Keeps the checked button in step with Origin; before the template is applied the map is
        /// empty, so UpdateOrigin finds nothing and returns.
        /// </summary>
        private static void OriginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var or = d as OriginSelector;

            if (or._origtinToOptionsMap == null)
            {
                return;
            }

            or.UpdateOrigin();
        }

        private static void IsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OriginSelector or = d as OriginSelector;

            if ((bool)e.NewValue)
            {
                or.UnbindEvents();
            }
            else
            {
                or.BindEvents();
            }
        }

        /// <summary>
        /// Example: an Origin of (0.5, 1) finds PART_BottomMiddle and checks it, and the shared
        /// group unchecks the rest.
        /// </summary>
        private void UpdateOrigin()
        {
            if (!_origtinToOptionsMap.TryGetValue(Origin, out var r))
            {
                return;
            }

            r.IsChecked = true;
        }

        /// <summary>
        /// Writing Origin here raises OriginChanged, which checks the same button again; that
        /// assignment leaves it checked.
        /// </summary>
        private void OnChecked(object sender, RoutedEventArgs e)
        {
            if (IsReadOnly)
            {
                return;
            }

            if (!_optionsToOriginMap.TryGetValue(sender as RadioButton, out Point temp))
            {
                return;
            }

            Origin = temp;
        }

        /// <summary>
        /// Subscribes OnChecked and restores hit testing on every button; before the template is
        /// applied the map is empty and nothing happens.
        /// </summary>
        private void BindEvents()
        {
            if (_origtinToOptionsMap == null)
            {
                return;
            }

            foreach (var d in _origtinToOptionsMap)
            {
                d.Value.Checked += OnChecked;

                d.Value.IsHitTestVisible = true;
            }
        }

        /// <summary>
        /// Turning hit testing off stops mouse clicks from checking the buttons, while code can
        /// still check them through UpdateOrigin.
        /// </summary>
        private void UnbindEvents()
        {
            if (_origtinToOptionsMap == null)
            {
                return;
            }

            foreach (var d in _origtinToOptionsMap)
            {
                d.Value.Checked -= OnChecked;

                d.Value.IsHitTestVisible = false;
            }
        }
    }
}
