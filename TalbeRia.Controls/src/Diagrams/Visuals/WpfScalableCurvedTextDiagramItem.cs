/*
 * A diagram item whose text is drawn along an elliptical arc. It exposes the font size and a curve
 * flag, writes and reads the font size in XML and Tac form, and registers an undoable font-size
 * command. CreateVisual builds a ScalableCurvedTextShape. The three arc setters each rebuild the
 * arc with CreateArcGeometry, using start angle 180 and sweep _rotation, then put the result into
 * the shape's path figure and, when present, its path element. Those setters need Visual to be
 * that shape, with a figure whose first segment is an ArcSegment.
 */
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Commands;
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.Core.Diagrams.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using System.Windows.Media.TextFormatting;

namespace TalbeRia.Controls.Diagrams.Visuals
{
  public class WpfScalableCurvedTextDiagramItem : WpfScalableTextDiagramItem, IScalableCurvedTextDiagramItem
  {
    double _rotation; //Use to set pass the value to arcsegment
    PathGeometry _path = null;
    double _fontSize = 12; // set before the base constructor builds the visual with it
    bool _isCurvedText;
    double _moveUpDownLength;
    double _moveLeftRightLength;
    double _arcSize;

    public WpfScalableCurvedTextDiagramItem()
      : base()
    {
      // Start angle 180 with a 180-degree sweep ends at 360, so the arc runs from the left end of
      // the horizontal diameter to the right end.
      _rotation = 180;
      _fontSize = 12;
      _isCurvedText = true;
      _moveUpDownLength = 10;
      _moveLeftRightLength = 10;
      _arcSize = 20;
    }
    public PathGeometry Path
    {
      get
      {
        return _path;
      }
      set
      {
        _path = value;
      }
    }
    public override string ElementName
    {
      get
      {
        return "text";
      }
    }

    [ExposedProperty]
    public double FontSize
    {
      get
      {
        return _fontSize;
      }

      set
      {
        this.SetProperty(ref _fontSize, value, OnFontSizeChanged, "FontSize");
      }
    }

    [ExposedProperty]
    public bool IsCurvedText
    {
      get
      {
        return _isCurvedText;
      }

      set
      {
        this.SetProperty(ref _isCurvedText, value, "IsCurvedText");
      }

    }

    public double MoveUpDownLength
    {
      get
      {
        return _moveUpDownLength;
      }
      set
      {
        _moveUpDownLength = value;                
        // The value becomes the centre's Y coordinate itself, not an offset from the current
        // position.
        UpdateArcVertical(_moveUpDownLength);
      }
    }

    public double MoveLeftRightLength
    {
      get
      {
        return _moveLeftRightLength;
      }
      set
      {
        _moveLeftRightLength = value;
        // The value becomes the centre's X coordinate itself; Y and both radii are read back from
        // the current arc.
        UpdateArcHorizontal(_moveLeftRightLength);
      }
    }

    public double ArcSize
    {
      get
      {
        return _arcSize;
      }
      set
      {
        _arcSize = value;

        var curvedTextElement = (Visual as ScalableCurvedTextShape).curvedTextElement;
        var pathTextElement = (Visual as ScalableCurvedTextShape).PathTextElement;
        var arc = curvedTextElement.PathFigure.Segments[0] as System.Windows.Media.ArcSegment;
        // Centre X is the midpoint when the arc ends to the right of its start. For example, a
        // start at (0,10) and an end at (40,10) give a centre of (20,10), and size 20 then gives
        // an arc from (0,10) to (40,10).
        var centerX = (Math.Abs(curvedTextElement.PathFigure.StartPoint.X - arc.Point.X) / 2) + curvedTextElement.PathFigure.StartPoint.X;
        var centerY = arc.Point.Y;
        var centerPoint = new Point(centerX, centerY);

        // Both radii take the new size, so the new arc is circular even if the old one was not.
        var updatedArcGeometry = CreateArcGeometry(centerPoint.X, centerY, _arcSize, _arcSize, 180, _rotation);

        curvedTextElement.PathFigure = updatedArcGeometry.Figures[0];
        if (pathTextElement != null)
          pathTextElement.Data = updatedArcGeometry;
      }
    }

    private void UpdateArcVertical(double yLength)
    {
      var curvedTextElement = (Visual as ScalableCurvedTextShape).curvedTextElement;
      var pathTextElement = (Visual as ScalableCurvedTextShape).PathTextElement;
      var arc = curvedTextElement.PathFigure.Segments[0] as System.Windows.Media.ArcSegment;
      var centerX = (Math.Abs(curvedTextElement.PathFigure.StartPoint.X - arc.Point.X) / 2) + curvedTextElement.PathFigure.StartPoint.X;
      // The centre's X is kept as the midpoint of the current arc and its radii come from ArcSize,
      // so only the height moves.
      var centerY = yLength;
      var centerPoint = new Point(centerX, centerY);

      var updatedArcGeometry = CreateArcGeometry(centerPoint.X, centerY, ArcSize, ArcSize, 180, _rotation);

      curvedTextElement.PathFigure = updatedArcGeometry.Figures[0];
      if (pathTextElement != null)
        pathTextElement.Data = updatedArcGeometry;
    }

    private void UpdateArcHorizontal(double xLength)
    {
      var curvedTextElement = (Visual as ScalableCurvedTextShape).curvedTextElement;
      var pathTextElement = (Visual as ScalableCurvedTextShape).PathTextElement;
      var arc = curvedTextElement.PathFigure.Segments[0] as System.Windows.Media.ArcSegment;

      var centerPoint = new Point(xLength, arc.Point.Y);
      // Keeping the segment's Size keeps the current radii, including unequal ones.
      var radiusX = arc.Size.Width;
      var radiusY = arc.Size.Height;

      var updatedArcGeometry = CreateArcGeometry(centerPoint.X, centerPoint.Y, radiusX, radiusY, 180, _rotation);

      curvedTextElement.PathFigure = updatedArcGeometry.Figures[0];
      if (pathTextElement != null)
        pathTextElement.Data = updatedArcGeometry;
    }

    protected virtual void OnFontSizeChanged(double oldFontSize, double newFontSize)
    {
      // Passed as the change callback to SetProperty in the FontSize setter, so the shape's font
      // follows the item.
      this.mVisual.FontSize = newFontSize;
    }

    public override void Serialize(XmlSerializationInfo info)
    {
      base.Serialize(info);

      // A font size of zero is left out of the XML.
      this.SerializeProperty("FontSize", info, this.FontSize != 0, () => this.FontSize);
    }

    public override void Deserialize(TacSerializationInfo info)
    {
      base.Deserialize(info);

      if (info.ContainsProperty("FontSize"))
      {
        // The Tac format stores the size as a float, so fractions are kept, as in XML below.
        this.FontSize = info.ReadFloatProperty("FontSize");
      }
    }

    public override void Deserialize(XmlSerializationInfo info)
    {
      base.Deserialize(info);
      this.DeserializeProperty("FontSize", info, name =>
      {
        // DeserializeProperty gives the callback the property name to read under.
        this.FontSize = info.ReadDoubleProperty(name);
      });
    }

    protected override void CreateVisual()
    {

      // The field initializer gives _fontSize 12 before the base constructor calls this, so the
      // first visual gets that size.
      this.mVisual = new ScalableCurvedTextShape(this)
      {
        SnapsToDevicePixels = true,
        FontFamily = new System.Windows.Media.FontFamily("Arial"),
        FontSize = this.FontSize
      };
      TextOperations.SetLineSpacing(this.Visual, 1.0);
    }

    protected override void AddCommandHandlers(IDictionary<ICommand, Action<object, ICommandAggregator>> commandHandlers)
    {
      base.AddCommandHandlers(commandHandlers);
      // IDictionary.Add throws if this command already has a handler.
      commandHandlers.Add(EditingCommands.ChangeFontSizeCommand, (c, d) =>
      {
        d.Add(new UndoableValueDelegateCommand<IScalableCurvedTextDiagramItem, double>("ChangeFontSize",
            this, (item, value) => item.FontSize = value, this.FontSize, Convert.ToDouble(c)));
      });
    }

    /// <summary>
    /// Angles are in degrees and grow clockwise on screen because Y points down. The result holds
    /// one open figure with a single ArcSegment, which is the shape the arc setters read back
    /// through Figures[0] and Segments[0].
    /// </summary>
    public PathGeometry CreateArcGeometry(double CenterX, double CenterY, double radiusX, double radiusY, double startAngle, double sweepAngle)
    {
      //Normalize start angles
      double sAngle = startAngle;
      Point p1;
      p1 = new Point();
      // A negative start is lifted into range, for example -90 becomes 270, and a start above 360
      // is wrapped, for example 450 becomes 90.
      if (sAngle < 0.0)
        sAngle = sAngle + ((1 + Math.Floor(Math.Abs(sAngle) / 360.0)) * 360);
      else if (sAngle > 360.0)
        sAngle = sAngle - (Math.Floor(sAngle / 360.0) * 360);
      //AutoCADesque sanity check if sweep angle is larger than circle
      if (Math.Abs(sweepAngle) >= 360.0)
        sweepAngle = (Math.Sign(sweepAngle) * 360);

      // The end is taken from the start angle as passed in, not the normalized one, and is then
      // wrapped the same way.
      double eAngle = startAngle + sweepAngle; //End angle
                                               //Normalize end angle
      if (eAngle < 0.0)
        eAngle = eAngle + ((1 + Math.Floor(Math.Abs(eAngle) / 360.0)) * 360);
      else if (eAngle > 360.0)
        eAngle = eAngle - (Math.Floor(eAngle / 360) * 360);

      //Determine if quadrants are adequately covered
      if (sAngle == 0 && eAngle < 0.0)
        sAngle = 360;
      else if (sAngle == 360 && eAngle > 0.0)
        sAngle = 0;

      double xRadius = radiusX;
      double yRadius = radiusY;
      double xCenter = CenterX;
      double yCenter = CenterY;

      double sAngleSin, sAngleCos, eAngleSin, eAngleCos;


      // The degree-to-radian conversion is the only step when the centre's coordinates are equal.
      if (CenterX == CenterY)
      {
        sAngle *= (Math.PI / 180);
        eAngle *= (Math.PI / 180);
      }
      else
      {
        sAngle *= (Math.PI / 180);

        sAngleSin = Math.Sin(sAngle);
        // Each angle is turned into the ellipse's parameter, so the point lands on the ray at that
        // angle from the centre. With radii 20 and 10, 45 degrees becomes about 63.4 degrees,
        // giving the point (8.94, 8.94). Near 0, 180 and 360 degrees the sine is almost zero and
        // the mapping would not change the angle, so the division is skipped.
        if (Math.Abs(sAngleSin) > 0.0000000001)
        {
          if (sAngle < Math.PI)
            sAngle = (Math.PI / 2) - Math.Atan((yRadius * Math.Cos(sAngle)) / (xRadius * sAngleSin));
          else
            sAngle = (3 * (Math.PI / 2)) - Math.Atan((yRadius * Math.Cos(sAngle)) / (xRadius * sAngleSin));
        }

        eAngle *= (Math.PI / 180);

        eAngleSin = Math.Sin(eAngle);
        if (Math.Abs(eAngleSin) > 0.0000000001)
        {
          if (eAngle < Math.PI)
            eAngle = (Math.PI / 2) - Math.Atan((yRadius * Math.Cos(eAngle)) / (xRadius * eAngleSin));
          else
            eAngle = (3 * (Math.PI / 2)) - Math.Atan((yRadius * Math.Cos(eAngle)) / (xRadius * eAngleSin));
        }
      }

      sAngleSin = Math.Sin(sAngle);
      sAngleCos = Math.Cos(sAngle);

      eAngleSin = Math.Sin(eAngle);
      eAngleCos = Math.Cos(eAngle);

      //Compute start point (first segment)
      p1 = new Point(xCenter + (xRadius * sAngleCos), yCenter + (yRadius * sAngleSin));

      Point p2 = new Point(xCenter + (xRadius * eAngleCos), yCenter + (yRadius * eAngleSin));

      Size size = new Size(xRadius, yRadius);
      //Create path geometry
      //Create segment
      bool isLargeArc = Math.Abs(sweepAngle) >= 180.0;
      SweepDirection arcSweepDirection = sweepAngle > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
      bool isStrokeClosed = true;

      // The last argument is ArcSegment's isStroked flag, so the segment is drawn when the path is
      // stroked.
      ArcSegment arcSegment = new ArcSegment(p2, size, 0.0, isLargeArc, arcSweepDirection, isStrokeClosed);

      //Create path figure
      PathFigure pathArc = new PathFigure();
      pathArc.StartPoint = p1;
      PathSegmentCollection PSC = new PathSegmentCollection();
      PSC.Add(arcSegment);
      pathArc.Segments = PSC;
      PathFigureCollection PFC = new PathFigureCollection();
      PFC.Add(pathArc);
      PathGeometry basicArcPath = new PathGeometry();
      basicArcPath.Figures = PFC;

      return basicArcPath;
    }
  }

}
