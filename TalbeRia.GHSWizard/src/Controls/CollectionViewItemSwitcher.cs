/*
 * Steps through the items of an ICollectionView with previous and next buttons and shows the
 * current position and item count in a text block. Setting Source enumerates the view once to fill
 * the read-only SourceCount, then re-evaluates both commands. The buttons move the view's current
 * item and re-evaluate the commands again. The displayed text comes from a MultiBinding over
 * CurrentPosition and SourceCount, formatted with StringFormat. That binding is built when the
 * template is applied and rebuilt whenever StringFormat changes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Prism.Commands;

namespace TalbeRia.GHSWizard.Controls
{
    public class CollectionViewItemSwitcher : Control
    {
        #region Fields

        /// <summary>
        /// The key stays private so only this class can set SourceCount, and outside code reads it
        /// through SourceCountProperty.
        /// </summary>
        private static readonly DependencyPropertyKey SourceCountPropertyKey =
            DependencyProperty.RegisterReadOnly(nameof(SourceCount), typeof(int), typeof(CollectionViewItemSwitcher),
                new PropertyMetadata(0));

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(nameof(Source), typeof(ICollectionView), typeof(CollectionViewItemSwitcher),
                new PropertyMetadata(Source_PropertyChanged));

        public static readonly DependencyProperty StringFormatProperty =
            DependencyProperty.Register(nameof(StringFormat), typeof(string), typeof(CollectionViewItemSwitcher),
                new PropertyMetadata(StringFormat_PropertyChanged));

        public static readonly DependencyProperty SourceCountProperty = SourceCountPropertyKey.DependencyProperty;

        private Button previousButton = null!;
        private Button nextButton = null!;
        private TextBlock textBlock = null!;

        /// <summary>
        /// Created in the instance constructor rather than in OnApplyTemplate, so the Source
        /// callback can raise their CanExecuteChanged even before a template exists.
        /// </summary>
        private DelegateCommand previousCommand = null!;
        private DelegateCommand nextCommand = null!;

        #endregion Fields

        #region Constructors

        static CollectionViewItemSwitcher()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CollectionViewItemSwitcher),
                new FrameworkPropertyMetadata(typeof(CollectionViewItemSwitcher)));
        }

        public CollectionViewItemSwitcher()
        {
            previousCommand = new DelegateCommand(ExecutePreviousCommand, CanExecutePreviousCommand);
            nextCommand = new DelegateCommand(ExecuteNextCommand, CanExecuteNextCommand);
        }

        #endregion Constructors

        #region Properties

        public ICollectionView Source
        {
            get => (ICollectionView)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public int SourceCount => (int)GetValue(SourceCountProperty);

        public string StringFormat
        {
            get => (string)GetValue(StringFormatProperty);
            set => SetValue(StringFormatProperty, value);
        }

        #endregion Properties

        #region Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each part is optional: a missing button is left without a command, and a missing
            // text block simply gets no binding.
            textBlock = GetTemplateChild("PART_TextBlock") as TextBlock;
            previousButton = GetTemplateChild("PART_PreviousButton") as Button;
            nextButton = GetTemplateChild("PART_NextButton") as Button;

            if (previousButton is not null)
            {
                previousButton.Command = previousCommand;
            }

            if (nextButton is not null)
            {
                nextButton.Command = nextCommand;
            }

            // Needed here because a StringFormat set before the template was applied found no text
            // block to bind to.
            UpdateBinding();
        }

        private static void Source_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var count = 0;

            if (e.NewValue is not null)
            {
                // Counts by enumerating the view, so the value follows the view's filtering. It is
                // recomputed only when Source itself is replaced, not when the items change.
                count = (e.NewValue as ICollectionView)!.Cast<object>().Count();
            }

            (d as CollectionViewItemSwitcher)!.SetValue(SourceCountPropertyKey, count);

            var cvs = d as CollectionViewItemSwitcher;
            // Prism's DelegateCommand does not requery on its own, so the buttons' enabled state
            // has to be refreshed explicitly after the count changes.
            cvs!.nextCommand.RaiseCanExecuteChanged();
            cvs!.previousCommand.RaiseCanExecuteChanged();
        }

        private static void StringFormat_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CollectionViewItemSwitcher)!.UpdateBinding();
        }

        private bool CanExecuteNextCommand()
        {
            // With a null Source the lifted comparison is false, so the button is disabled. For
            // three items, position 2 gives 2 < 2, which is false, so next is disabled on the last
            // item.
            return Source?.CurrentPosition < SourceCount - 1;
        }

        private bool CanExecutePreviousCommand()
        {
            // False at position 0, and also at -1 when the view is positioned before its first
            // item.
            return Source?.CurrentPosition > 0;
        }

        private void ExecutePreviousCommand()
        {
            Source?.MoveCurrentToPrevious();
            // Both commands are refreshed because a single step can enable one button and disable
            // the other.
            previousCommand.RaiseCanExecuteChanged();
            nextCommand.RaiseCanExecuteChanged();
        }

        private void ExecuteNextCommand()
        {
            Source?.MoveCurrentToNext();
            previousCommand.RaiseCanExecuteChanged();
            nextCommand.RaiseCanExecuteChanged();
        }

        private void UpdateBinding()
        {
            if (textBlock is null)
            {
                return;
            }

            // A fresh MultiBinding is built each time because a binding cannot be modified once it
            // is in use, so a new StringFormat needs a new binding object.
            var binding = CreateTextBinding();
            textBlock.SetBinding(TextBlock.TextProperty, binding);
        }

        private MultiBinding CreateTextBinding() => new MultiBinding
        {
            StringFormat = StringFormat,
            Bindings =
            {
                new Binding(nameof(Source) + "." + nameof(Source.CurrentPosition))
                {
                    // The path resolves against this control and reads the CurrentPosition of its
                    // Source. The converter turns the zero-based index into a one-based one, and a
                    // null position is shown as 1.
                    Source = this,
                    Mode = BindingMode.OneWay, // Mode cannot get overriden, see bug 118064 for reference.
                    TargetNullValue = 1,
                    Converter = new HumanReadableIndexConverter()
                },

                new Binding(nameof(SourceCount))
                {
                    Source = this,
                    Mode = BindingMode.OneWay, // Mode cannot get overriden, see bug 118064 for reference.
                    TargetNullValue = 1
                }
            }
        };

        #endregion Methods
    }
}
