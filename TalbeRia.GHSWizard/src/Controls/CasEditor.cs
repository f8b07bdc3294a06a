/*
 * Edits a CAS number as three separate text boxes found in the control template. It writes the
 * combined result to the bindable Value only when keyboard focus leaves the group. Moving between
 * the three boxes does not commit, while focus going to any other element builds a new CasNumber
 * from the three texts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalbeRia.GHSWizard.Models;

namespace TalbeRia.GHSWizard.Controls
{
    public class CasEditor : Control
    {
        #region Fields

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(CasNumber), typeof(CasEditor),
                new PropertyMetadata());

        /// <summary>
        /// The three parts are looked up by name in OnApplyTemplate, so they stay unset until the
        /// template has been applied.
        /// </summary>
        private TextBox casA = null!;
        private TextBox casB = null!;
        private TextBox casC = null!;
        private ISet<TextBox> innerInputs = null!;

        #endregion Fields

        #region Constructors

        static CasEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CasEditor),
                new FrameworkPropertyMetadata(typeof(CasEditor)));
        }

        #endregion Constructors

        #region Properties

        public CasNumber Value
        {
            get => (CasNumber)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        #endregion Properties

        #region Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            casA = GetTemplateChild("CasAInput") as TextBox;
            casB = GetTemplateChild("CasBInput") as TextBox;
            casC = GetTemplateChild("CasCInput") as TextBox;

            innerInputs = new HashSet<TextBox> { casA, casB, casC };
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            // Keyboard focus events bubble up from the inner boxes, so this also runs on every
            // move between them. The set lookup filters those moves out, and a null new focus
            // skips the commit as well.
            if (e.NewFocus != null && !innerInputs.Contains(e.NewFocus))
            {
                Value = new CasNumber(casA.Text, casB.Text, casC.Text);
            }
        }

        #endregion Methods
    }
}
