/*
 * Serves as an abstract base for bordered diagram items that draw a Geometry held in Data. Data is
 * written to XML and read back from XML and from TacSerializationInfo. Setting BorderColor also
 * works out IsInverted, by comparing the colour with the graph's supply background field.
 * ToggleBackground and InvertColors choose between that field (or white) and the ribbon field (or
 * black). Each colour change is expressed as an undoable command built by the two Create* helpers,
 * which record the current value for undo.
 */
using System;
using System.Drawing;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.Core.Diagrams.Services;
using TalbeRia.Core.Media;

namespace TalbeRia.Core.Diagrams.Items
{
    public abstract class GeometryDiagramItem : BorderedDiagramItemAdapter, IGeometryDiagramItem, IInvertableDiagramItem
    {
        private Geometry data;
        private bool isInverted;

        public GeometryDiagramItem()
        {
        }

        public override string ElementName
        {
            get
            {
                return nameof(Data);
            }
        }

        public override Color? BorderColor
        {
            get
            {
                return base.BorderColor;
            }
            set
            {
                // IsInverted becomes true when the new border colour matches the supply
                // background. A null colour counts as black, and a missing graph or field counts
                // as white, so clearing the border with no graph compares black with white and
                // gives false. This is worked out before the base setter stores the value.
                var backgroundColorField = this.Graph?.GetField(CommonFields.SupplyBackgroundField);
                var comparer = new ColorComparer();

                this.IsInverted = comparer.Equals(value ?? Color.Black, (Color)(backgroundColorField?.Value ?? Color.White));

                base.BorderColor = value;
            }
        }

        public Geometry Data
        {
            get
            {
                return this.data;
            }
            set
            {
                this.SetProperty(ref this.data, value, this.OnDataChanged);
            }
        }

        /// <summary>
        /// Only the BorderColor setter changes this, through the private setter.
        /// </summary>
        [ExposedProperty]
        public bool IsInverted
        {
            get
            {
                return isInverted;
            }

            private set
            {
                this.SetProperty(ref this.isInverted, value);
            }
        }

        public override void Serialize(XmlSerializationInfo info)
        {
            base.Serialize(info);

            // Data is written only when it is non-null; GetData supplies the value.
            this.SerializeProperty(nameof(Data), info, this.Data != null, this.GetData);
        }

        public override void Deserialize(XmlSerializationInfo info)
        {
            base.Deserialize(info);

            this.DeserializeProperty(nameof(Data), info, n =>
            {
                this.Data = info.ReadGeometryProperty(n);
            });
        }

        public override void Deserialize(TacSerializationInfo info)
        {
            base.Deserialize(info);

            // Reads Data by name in one step, without the per-node callback used for XML.
            this.Data = info.ReadGeometryProperty(nameof(Data));
        }

        /// <summary>
        /// Graph must be set here, since GetField is called on it directly. An item with no
        /// background, or one equal to the supply background colour (white if the field is
        /// missing), gets the ribbon field object itself, or black. Any other background gets null.
        /// </summary>
        public IUndoableCommand ToggleBackground()
        {
            var supplyBackgroundField = this.Graph.GetField(CommonFields.SupplyBackgroundField);
            var ribbonColorField = this.Graph.GetField(CommonFields.RibbonField);
            var comparer = new ColorComparer();

            object newVal = null;
            var backgroundColor = (Color)(supplyBackgroundField?.Value ?? Color.White);

            if (!this.Background.HasValue || comparer.Equals(backgroundColor, this.Background.Value))
                newVal = ribbonColorField ?? (object)Color.Black;
            return this.CreateChangeBackgroundCommand(newVal);
        }

        /// <summary>
        /// Background and border follow one rule. Each defaults to the supply background field or
        /// white, and switches to the ribbon field or black when the current colour is missing or
        /// equals the supply background colour. Each change goes to aggregator as a separate
        /// command.
        /// </summary>
        public void InvertColors(ICommandAggregator aggregator)
        {
            var supplyBackgroundField = this.Graph.GetField(CommonFields.SupplyBackgroundField);
            var ribbonColorField = this.Graph.GetField(CommonFields.RibbonField);
            var comparer = new ColorComparer();

            object newVal = supplyBackgroundField ?? (object)Color.White;
            var backgroundColor = (Color)(supplyBackgroundField?.Value ?? Color.White);

            if (!this.Background.HasValue || comparer.Equals(backgroundColor, this.Background.Value))
                newVal = ribbonColorField ?? (object)Color.Black;

            aggregator.Add(this.CreateChangeBackgroundCommand(newVal));

            newVal = supplyBackgroundField ?? (object)Color.White;
            // The border is compared against the supply background colour too, the same test as
            // for the background above.
            var borderColor = (Color)(supplyBackgroundField?.Value ?? Color.White);

            if (!this.BorderColor.HasValue || comparer.Equals(borderColor, this.BorderColor.Value))
                newVal = ribbonColorField ?? (object)Color.Black;

            aggregator.Add(this.CreateChangeBorderColorCommand(newVal));
        }

        protected virtual void OnDataChanged(Geometry olgGeometry, Geometry newGeometry)
        {
            
        }
        
        /// <summary>
        /// The old value is read when the command is built, so undo restores what Background held
        /// at that moment. The parameter may be a colour, a field or null.
        /// </summary>
        protected IUndoableCommand CreateChangeBackgroundCommand(object parameter)
        {
            return new UndoableValueDelegateCommand<IGeometryDiagramItem, object>(
                "Change background", 
                this,
                (a, b) => ((IFieldBindingTarget)a).SetProperty(() => this.Background, b), 
                this.GetPropertyValue(() => this.Background), 
                parameter);
        }

        /// <summary>
        /// Built the same way as the background command: the current BorderColor is captured now
        /// for undo, and parameter is applied through IFieldBindingTarget.SetProperty.
        /// </summary>
        protected IUndoableCommand CreateChangeBorderColorCommand(object parameter)
        {
            return new UndoableValueDelegateCommand<IGeometryDiagramItem, object>(
                "Change border color", 
                this,
                (a, b) => ((IFieldBindingTarget)a).SetProperty(() => this.BorderColor, b), 
                this.GetPropertyValue(() => this.BorderColor), 
                parameter);
        }

        private Geometry GetData()
        {
            return this.Data; 
        }
    }
}
