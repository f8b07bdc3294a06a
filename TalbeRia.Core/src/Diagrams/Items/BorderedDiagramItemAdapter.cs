/*
 * Holds border and background styling for label items and carries it through two serialization
 * formats. The XML path writes each value only when it has something to store, and reads values
 * back through DeserializeProperty. The Tac path reads a value only when the format contains it.
 * Both loaders assign through the public setters, so a loaded value goes through SetProperty and
 * its hook just as an edit by hand does.
 */
using TalbeRia.Core.Diagrams.Properties;
using System.Drawing;

namespace TalbeRia.Core.Diagrams.Items
{
    /// <summary>
    /// Base label item that adds an optional border colour, border thickness and background colour.
    /// Each change goes through SetProperty to a virtual hook.
    /// </summary>
    public abstract class BorderedDiagramItemAdapter : DiagramItemAdapter
    {
        /// <summary>
        /// A float in memory and in XML, though the Tac loader reads it as an integer.
        /// </summary>
        private float m_BorderThickness;
        /// <summary>
        /// Null means no background colour is set, and in that case Serialize writes no Background
        /// entry.
        /// </summary>
        private Color? m_BackgroundColor;
        private Color? m_BorderColor;

        public BorderedDiagramItemAdapter()
        {
        }

        /// <summary>
        /// Virtual, unlike the other two properties, so a subclass can change how the border colour
        /// is read or stored.
        /// </summary>
        [ExposedProperty]
        public virtual Color? BorderColor
        {
            get { return m_BorderColor; }
            set
            {
                this.SetProperty(ref m_BorderColor, value, OnBorderColorChanged);
            }
        }

        [ExposedProperty]
        public float BorderThickness
        {
            get { return m_BorderThickness; }
            set
            {
                this.SetProperty(ref m_BorderThickness, value, OnBorderThicknessChanged);
            }
        }

        [ExposedProperty]
        public Color? Background
        {
            get { return m_BackgroundColor; }
            set
            {
                this.SetProperty(ref m_BackgroundColor, value, OnBackgroundChanged);
            }
        }

        #region Serialization

        public override void Serialize(Serialization.XmlSerializationInfo info)
        {
            // Base state is written first, then the three styling values. A border colour is
            // written only while the thickness is above zero, so a colour set with zero thickness
            // is not saved.
            base.Serialize(info);

            // Save properties
            SerializeProperty("BorderColor", info, BorderColor != null && BorderThickness > 0, () => BorderColor.Value);
            // Zero thickness is omitted and comes back as the default, 0.
            SerializeProperty("BorderThickness", info, BorderThickness != 0, () => BorderThickness);
            SerializeProperty("Background", info, Background != null, () => Background.Value);
        }

        public override void Deserialize(Serialization.XmlSerializationInfo info)
        {
            base.Deserialize(info);

            // Load properties
            DeserializeProperty("BorderColor", info, name => BorderColor = info.ReadColorProperty(name));
            DeserializeProperty("BorderThickness", info, name => BorderThickness = info.ReadFloatProperty(name));
            DeserializeProperty("Background", info, name => Background = info.ReadColorProperty(name));
        }

        /// <summary>
        /// In this format each property is applied only if it is present. A missing property leaves
        /// the current value unchanged.
        /// </summary>
        public override void Deserialize(Serialization.TacSerializationInfo info)
        {
            base.Deserialize(info);

            // Load properties
            if (info.ContainsProperty("BorderColor"))
            {
                BorderColor = info.ReadColorProperty("BorderColor");
            }
            if (info.ContainsProperty("BorderThickness"))
            {
                // The Tac format stores thickness as an integer, widened here to float, so only
                // whole thicknesses come from it.
                BorderThickness = info.ReadIntProperty("BorderThickness");
            }
            if (info.ContainsProperty("Background"))
            {
                Background = info.ReadColorProperty("Background");
            }
        }

        #endregion Serialization

        /// <summary>
        /// These hooks are empty here. A subclass overrides them to react to a change, and each one
        /// receives the old and new value.
        /// </summary>
        protected virtual void OnBorderColorChanged(Color? old, Color? newValue)
        {
        }

        protected virtual void OnBorderThicknessChanged(float old, float newValue)
        {
        }

        protected virtual void OnBackgroundChanged(Color? old, Color? newValue)
        {
        }
    }
}
