/*
 * Base class for diagram items that keeps an item's position, size, rotation angle and derived
 * bounding rectangle, plus z-order, selection, lock, visibility, print and flip flags, and raises
 * a per-property hook after each change through SetProperty. Geometry edits work in two steps:
 * UpdateBounds(RectangleF) and both Rotate overloads only compute a DiagramItemState from the
 * current fields, and ApplyState later writes that state back. Serialization and ApplyState raise
 * _isDeserializing so that the Position and Size setters skip recomputing Bounds in the middle of
 * a batch. Bounds are recomputed at the end of serialization, or taken straight from the state in
 * ApplyState.
 */
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Fields;
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.Core.Diagrams.Services;
using TalbeRia.Core.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace TalbeRia.Core.Diagrams.Items
{
	public abstract class DiagramItemAdapter : FieldBindableBase, IDiagramItem, ILogicalItem, ISerializable, IXmlSerializable, ITacSerializable, INotifyPropertyChanged, IPropertyInformationProvider, IFieldBindingTarget
	{
		/// <summary>
		/// Smallest width or height that UpdateBounds(RectangleF) accepts; the static constructor
		/// sets it to 1e-30 converted to float.
		/// </summary>
		public static readonly float MinimumSize;

		private PointF _position;

		private float _angle;

		private SizeF _size;

		private int _zIndex;

		private bool _isSelected;

		private bool _isLocked;

		private bool _isVisible;

		private bool _isPrintable;

		/// <summary>
		/// While true, the Position and Size setters leave Bounds alone, so a batch of assignments
		/// does not rebuild the rectangle from half-updated fields.
		/// </summary>
		private bool _isDeserializing;

		/// <summary>
		/// Axis-aligned rectangle of the item after rotation, built from position, size and angle
		/// by UpdateBounds().
		/// </summary>
		private RectangleF _bounds;

		private ISet<string> _availableProperties;

		private bool _isFlippedX;

		private bool _isFlippedY;

		[ExposedProperty]
		public RectangleF Bounds
		{
			get
			{
				return _bounds;
			}
			private set
			{
				SetProperty(ref _bounds, value, "Bounds");
			}
		}

		[ExposedProperty]
		public PointF Position
		{
			get
			{
				return _position;
			}
			private set
			{
				SetProperty(ref _position, value, delegate (PointF oldPos, PointF newPos)
				{
					if (!_isDeserializing)
					{
						UpdateBounds();
					}
					OnPositionChanged(oldPos, newPos);
				}, "Position");
			}
		}

		[ExposedProperty]
		public SizeF Size
		{
			get
			{
				return _size;
			}
			private set
			{
				SetProperty(ref _size, value, delegate (SizeF old, SizeF @new)
				{
					if (!_isDeserializing)
					{
						UpdateBounds();
					}
					OnSizeChanged(old, @new);
				}, "Size");
			}
		}

		[ExposedProperty]
		public float RotationAngle
		{
			get
			{
				return _angle;
			}
			private set
			{
				SetProperty(ref _angle, value, OnRotationAngleChanged, "RotationAngle");
			}
		}

		public int ZIndex
		{
			get
			{
				return _zIndex;
			}
			private set
			{
				SetProperty(ref _zIndex, value, OnZIndexChanged, "ZIndex");
			}
		}

		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			private set
			{
				SetProperty(ref _isSelected, value, OnIsSelectedChanged, "IsSelected");
			}
		}

		public bool IsLocked
		{
			get
			{
				return _isLocked;
			}
			private set
			{
				SetProperty(ref _isLocked, value, OnIsLockedChanged, "IsLocked");
			}
		}

		public bool IsVisible
		{
			get
			{
				return _isVisible;
			}
			private set
			{
				SetProperty(ref _isVisible, value, OnIsVisibleChanged, "IsVisible");
			}
		}

		public bool IsPrintable
		{
			get
			{
				return _isPrintable;
			}
			private set
			{
				SetProperty(ref _isPrintable, value, "IsPrintable");
			}
		}

		public bool IsFlippedX
		{
			get
			{
				return _isFlippedX;
			}
			set
			{
				SetProperty(ref _isFlippedX, value, OnFlipXChanged, "IsFlippedX");
			}
		}

		public bool IsFlippedY
		{
			get
			{
				return _isFlippedY;
			}
			set
			{
				SetProperty(ref _isFlippedY, value, OnFlipYChanged, "IsFlippedY");
			}
		}

		public abstract string ElementName { get; }

		protected IUndoRedoService UndoRedoService
		{
			get
			{
				ILogicalItem logicalItem = this;
				return logicalItem.Graph.UndoRedoService;
			}
		}

		/// <summary>
		/// Filled on first read and cached; InvalidateAvailableProperties rebuilds the cache for
		/// subclasses whose exposed set changes.
		/// </summary>
		public ISet<string> AvailableProperties
		{
			get
			{
				if (_availableProperties == null)
				{
					_availableProperties = GetAvailableProperties();
				}
				return _availableProperties;
			}
		}

		static DiagramItemAdapter()
		{
			MinimumSize = Convert.ToSingle(System.Math.Pow(10.0, -30.0));
		}

		public DiagramItemAdapter()
		{
			// Visible and printable default to true, while locked, selected and both flips default
			// to false; Serialize compares against these defaults.
			_isVisible = true;
			_isPrintable = true;
		}

		protected virtual void OnFlipXChanged(bool oldValue, bool newValue)
		{
		}

		protected virtual void OnFlipYChanged(bool oldValue, bool newValue)
		{
		}

		public virtual void Serialize(XmlSerializationInfo info)
		{
			// The flag is raised here as well, and Bounds are recomputed once after all the
			// writes.
			_isDeserializing = true;
			this.SerializeProperty("Position", info, true, () => Position);
			this.SerializeProperty("Size", info, true, () => Size);
			this.SerializeProperty("ZIndex", info, true, () => ZIndex);
			// The third argument is true for Position, Size and ZIndex. For the rest it is true
			// only when the value differs from its default: a nonzero angle, locked, hidden, or
			// not printable.
			this.SerializeProperty("RotationAngle", info, RotationAngle != 0f, () => RotationAngle);
			this.SerializeProperty("IsLocked", info, IsLocked, () => IsLocked);
			this.SerializeProperty("IsVisible", info, !IsVisible, () => IsVisible);
			this.SerializeProperty("IsPrintable", info, !IsPrintable, () => IsPrintable);
			_isDeserializing = false;
			UpdateBounds();
		}

		public virtual void Deserialize(XmlSerializationInfo info)
		{
			_isDeserializing = true;
			// Each property goes through its setter, so change hooks still run while
			// _isDeserializing keeps Bounds fixed until the final UpdateBounds call.
			DeserializeProperty("Position", info, name => Position = info.ReadPointProperty(name, true));
			DeserializeProperty("Size", info, name => Size = info.ReadSizeProperty(name, true));
			DeserializeProperty("ZIndex", info, name => ZIndex = info.ReadIntProperty(name));
			DeserializeProperty("RotationAngle", info, name => RotationAngle = info.ReadFloatProperty(name));
			DeserializeProperty("IsLocked", info, name => IsLocked = info.ReadBoolProperty(name));
			DeserializeProperty("IsVisible", info, name => IsVisible = info.ReadBoolProperty(name));
			DeserializeProperty("IsPrintable", info, name => IsPrintable = info.ReadBoolProperty(name));
			_isDeserializing = false;
			UpdateBounds();
		}

		public virtual void Deserialize(TacSerializationInfo info)
		{
			_isDeserializing = true;
			Position = info.ReadPointProperty("Position", false);
			// The Size entry is first read as text; if it contains "autosize" in any letter case,
			// the size comes from AutoSize instead of being parsed. This format sets only
			// position, size, angle and z-index; the flags keep their current values.
			if (!info.ReadStringProperty("Size").ToLower().Contains("autosize"))
			{
				Size = info.ReadSizeProperty("Size", false);
			}
			else
			{
				Size = AutoSize();
			}
			RotationAngle = info.ReadFloatProperty("RotationAngle");
			ZIndex = info.ReadIntProperty("ZIndex");
			_isDeserializing = false;
			UpdateBounds();
		}

		protected void UpdateBounds()
		{
			Bounds = new RectangleF(_position, _size).Rotate(_angle);
		}

		/// <summary>
		/// Returns 0 by 0 unless a subclass measures its own content.
		/// </summary>
		protected virtual SizeF AutoSize()
		{
			return new SizeF(0f, 0f);
		}

		protected virtual void OnPositionChanged(PointF oldPosition, PointF newPosition)
		{
		}

		protected virtual void OnRotationAngleChanged(float oldAngle, float newAngle)
		{
		}

		protected virtual void OnSizeChanged(SizeF oldSize, SizeF newSize)
		{
		}

		protected virtual void OnZIndexChanged(int oldZIndex, int newZIndex)
		{
		}

		protected virtual void OnIsSelectedChanged(bool old, bool value)
		{
		}

		/// <summary>
		/// Runs on both locking and unlocking, so any lock change removes the item from the
		/// selection when it belongs to a graph.
		/// </summary>
		protected virtual void OnIsLockedChanged(bool old, bool value)
		{
			if (Graph != null)
			{
				Graph.SelectionService.RemoveFromSelection(this);
			}
		}

		protected virtual void OnIsVisibleChanged(bool old, bool value)
		{
		}

		void IDiagramItem.ToggleSelected(bool selected)
		{
			IsSelected = selected;
		}

		void IDiagramItem.ToggleLock(bool value)
		{
			IsLocked = value;
		}

		void IDiagramItem.ToggleIsVisible(bool value)
		{
			IsVisible = value;
		}

		void IDiagramItem.ToggleIsPrintable(bool value)
		{
			IsPrintable = value;
		}

		void IDiagramItem.SetZIndex(int zIndex)
		{
			ZIndex = zIndex;
		}

		protected virtual ISet<string> GetAvailableProperties()
		{
			// Collects the names of runtime properties of the concrete type that carry
			// ExposedPropertyAttribute; on this class that means Bounds, Position, Size and
			// RotationAngle.
			return new HashSet<string>(GetType().GetRuntimeProperties().Where(p => p.GetCustomAttribute<ExposedPropertyAttribute>() != null)
				.Select(p => p.Name));
		}

		protected void InvalidateAvailableProperties()
		{
			_availableProperties = GetAvailableProperties();
		}

		public virtual object GetPropertyValue(string propertyName)
		{
			// Returns null when the type has no property with that name.
			return GetType().GetRuntimeProperty(propertyName)?.GetValue(this);
		}

		/// <summary>
		/// Works out the state that would fit the item into newBounds without changing the item;
		/// the caller applies it through ApplyState.
		/// </summary>
		public DiagramItemState UpdateBounds(RectangleF newBounds)
		{
			// A rectangle narrower or flatter than MinimumSize is rejected by returning the
			// current state unchanged.
			if (newBounds.Width < MinimumSize || newBounds.Height < MinimumSize)
			{
				return SaveState();
			}
			// At multiples of 90 degrees, negatives included, rotating newBounds back by -angle
			// gives the exact unrotated location and size.
			if (_angle % 90f == 0f)
			{
				RectangleF rectangleF = newBounds.Rotate(0f - _angle);
				return new DiagramItemState((IDiagramItem)this, newBounds, rectangleF.Location, rectangleF.Size, _angle);
			}
			float num = 1f;
			// At other angles the item is scaled evenly. For example, bounds of 100x50 dragged to
			// 150x60 give ratios 1.5 and 1.2, so the factor is 1.2 and a 40x20 size becomes 48x24.
			// The factor stays 1 when both sides are within 0.01 of the current bounds.
			if (!TalbeRia.Core.Extensions.Math.AreClose(newBounds.Width, _bounds.Width, 0.01f) || !TalbeRia.Core.Extensions.Math.AreClose(newBounds.Height, _bounds.Height, 0.01f))
			{
				float num2 = newBounds.Width / _bounds.Width;
				float num3 = newBounds.Height / _bounds.Height;
				num = System.Math.Min(num2, num3);
			}
			RectangleF rectangleF2 = new RectangleF(_position.X, _position.Y, _size.Width * num, _size.Height * num);
			// Shifts the scaled rectangle so that its center matches the center of newBounds.
			float num4 = newBounds.CenterX() - rectangleF2.CenterX();
			float num5 = newBounds.CenterY() - rectangleF2.CenterY();
			rectangleF2.Offset(num4, num5);
			return new DiagramItemState((IDiagramItem)this, rectangleF2.Rotate(_angle), rectangleF2.Location, rectangleF2.Size, _angle);
		}

		public DiagramItemState Rotate(float newAngle)
		{
			RectangleF bounds = new RectangleF(_position, _size).Rotate(newAngle);
			return new DiagramItemState((IDiagramItem)this, bounds, _position, _size, newAngle);
		}

		public DiagramItemState Rotate(float newAngle, PointF pivot)
		{
			RectangleF bounds = new RectangleF(_position, _size).Rotate(newAngle, pivot);
			// The current bounds center is rotated about the pivot by newAngle, and the new
			// position is that point minus half the size, so the item's center follows the pivot
			// rotation.
			PointF pointF = _bounds.Center().Rotate(pivot, newAngle);
			float x = pointF.X - _size.Width / 2f;
			float y = pointF.Y - _size.Height / 2f;
			return new DiagramItemState((IDiagramItem)this, bounds, new PointF(x, y), _size, newAngle);
		}

		/// <summary>
		/// Mirrors the visual about its own center by using relative origin (0.5, 0.5). The
		/// argument chooses the X scale, and IsFlippedY keeps the Y scale, because the single
		/// ScaleTransform replaces any earlier one.
		/// </summary>
		protected void OnFlipX(bool isFlippedX, UIElement Visual)
		{
			if (isFlippedX)
			{
				Visual.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
				Visual.RenderTransform = new ScaleTransform
				{
					ScaleX = -1.0,
					ScaleY = ((!IsFlippedY) ? 1 : (-1))
				};
			}
			else
			{
				Visual.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
				Visual.RenderTransform = new ScaleTransform
				{
					ScaleX = 1.0,
					ScaleY = ((!IsFlippedY) ? 1 : (-1))
				};
			}
		}

		/// <summary>
		/// Same as OnFlipX with the axes swapped: the first argument chooses the Y scale, and
		/// IsFlippedX keeps the X scale.
		/// </summary>
		protected void OnFlipY(bool isFlippedX, UIElement Visual)
		{
			if (isFlippedX)
			{
				Visual.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
				Visual.RenderTransform = new ScaleTransform
				{
					ScaleY = -1.0,
					ScaleX = ((!IsFlippedX) ? 1 : (-1))
				};
			}
			else
			{
				Visual.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
				Visual.RenderTransform = new ScaleTransform
				{
					ScaleY = 1.0,
					ScaleX = ((!IsFlippedX) ? 1 : (-1))
				};
			}
		}

		public DiagramItemState SaveState()
		{
			return new DiagramItemState((IDiagramItem)this, _bounds, _position, _size, _angle);
		}

		/// <summary>
		/// Bounds is assigned last, straight from the state. This keeps the rectangle computed by
		/// UpdateBounds(RectangleF) or Rotate instead of rebuilding it from position and size, and
		/// the change hooks still run.
		/// </summary>
		public void ApplyState(DiagramItemState state)
		{
			_isDeserializing = true;
			Position = state.Position;
			Size = state.Size;
			RotationAngle = state.Angle;
			Bounds = state.Bounds;
			_isDeserializing = false;
		}

		/// <summary>
		/// Writes the fields directly, so no SetProperty call, change hook or bounds update runs.
		/// </summary>
		protected void Initialize(DiagramItemState state)
		{
			_position = state.Position;
			_size = state.Size;
			_angle = state.Angle;
			_bounds = state.Bounds;
		}
	}

}
