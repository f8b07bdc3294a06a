using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

using KBCsv;

using TalbeRia.Core.Collections;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Collections;
using TalbeRia.Core.Diagrams.Messaging;
using TalbeRia.Core.Diagrams.Properties;
using TalbeRia.Core.Diagrams.Serialization;
using TalbeRia.Core.Extensions;
using TalbeRia.Core.Media;

using Splat;

namespace TalbeRia.Core.Diagrams.Items
{
	/// <summary>
	/// Represents a zero-to-many composite <see cref="IDiagramItem"/> implementation.
	/// </summary>
	public class CompositeDiagramItem : LogicBindableBaseBindableBase, ICompositeDiagramItem, ICollectionDeferrable
	{
		private bool isReadOnly;
		private bool suppressNotification;
		private bool suppressCollectionChanged;
		private bool batchingUpdates;
		private bool restoringState;
		private bool isLocked;
		private bool isVisible = true;
		private bool isPrintable = true;

		private DiagramItemHasSetCollection children;

		/// <summary>
		/// Infinite sentinels mark position and size as unset until children supply real bounds.
		/// </summary>
		private static readonly PointF EmptyPosition = new PointF(float.PositiveInfinity, float.PositiveInfinity);
		private PointF position = EmptyPosition;

		private static readonly SizeF EmptySize = new SizeF(float.NegativeInfinity, float.NegativeInfinity);
		private SizeF size = EmptySize;

		private float angle;
		private Lazy<IPropertyValueAggregator> propertyAggregator;

		private static readonly RectangleF EmptyBounds = new RectangleF(EmptyPosition, EmptySize);
		private RectangleF bounds;

		private int zIndex = -1;

		private ISet<string> nonExposedProperties;
		private ISet<string> availableProperties;

		private bool isFlippedX;
		private bool isFlippedY;

		/// <summary>
		/// Initializes a new instance of the <see cref="CompositeDiagramItem"/> class.
		/// </summary>
		public CompositeDiagramItem()
		{
			isPrintable = true;
			isVisible = true;

			children = new DiagramItemHasSetCollection();

			size = EmptySize;
			position = EmptyPosition;
			zIndex = -1;

			propertyAggregator = new Lazy<IPropertyValueAggregator>(() => new CommonPropertyValueAggregator());

			// Names of properties carrying ExposedPropertyAttribute on the concrete type; they
			// seed the available set and are read from the group itself.
			nonExposedProperties = new HashSet<string>(
				from p in GetType().GetRuntimeProperties()
				where p.GetCustomAttribute<ExposedPropertyAttribute>() != null
				select p.Name);
		}

		/// <summary>
		/// Occurs when the collection changes, either by adding or removing an item.
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		/// <inheritdoc cref="IDiagramItem.ElementName" />
		public virtual string ElementName
		{
			get { return "CompositeElement"; }
		}

		/// <inheritdoc cref="IDiagramItem.Position" />
		[ExposedProperty]
		public PointF Position
		{
			get { return position; }
			private set { SetProperty(ref position, value, OnPositionChanged); }
		}

		/// <inheritdoc cref="IDiagramItem.Size" />
		[ExposedProperty]
		public SizeF Size
		{
			get { return size; }
			private set { SetProperty(ref size, value, OnSizeChanged); }
		}

		/// <inheritdoc cref="IDiagramItem.RotationAngle" />
		[ExposedProperty]
		public float RotationAngle
		{
			get { return angle; }
			protected set { SetProperty(ref angle, value); }
		}

		/// <inheritdoc cref="IDiagramItem.Bounds" />
		[ExposedProperty]
		public RectangleF Bounds
		{
			get { return bounds; }
			private set { SetProperty(ref bounds, value); }
		}

		/// <inheritdoc cref="IDiagramItem.ZIndex" />
		public int ZIndex
		{
			get { return zIndex; }
			private set { SetProperty(ref zIndex, value, OnZIndexChanged); }
		}

		/// <inheritdoc cref="IDiagramItem.IsSelected" />
		public bool IsSelected
		{
			// An empty group is never selected; otherwise it is selected only when all of its
			// children are.
			get { return children.Count == 0 ? false : children.Cast<IDiagramItem>().All(c => c.IsSelected); }
		}

		/// <inheritdoc cref="IDiagramItem.IsLocked" />
		public bool IsLocked
		{
			get { return isLocked; }
			private set { SetProperty(ref isLocked, value, OnIsLockedChanged); }
		}

		/// <inheritdoc cref="IDiagramItem.IsVisible" />
		public bool IsVisible
		{
			get { return isVisible; }
			private set { SetProperty(ref isVisible, value); }
		}

		/// <inheritdoc cref="IDiagramItem.IsPrintable" />
		public bool IsPrintable
		{
			get { return isPrintable; }
			private set { SetProperty(ref isPrintable, value); }
		}

		/// <inheritdoc cref="IDiagramItem.IsFlippedX" />
		public bool IsFlippedX
		{
			get { return isFlippedX; }
			set { SetProperty(ref isFlippedX, value); }
		}

		/// <inheritdoc cref="IDiagramItem.IsFlippedY" />
		public bool IsFlippedY
		{
			get { return isFlippedY; }
			set { SetProperty(ref isFlippedY, value); }
		}

		/// <inheritdoc cref="ICollection{T}.Count" />
		public int Count
		{
			get { return children.Count; }
		}
		bool ICollection<IDiagramItem>.IsReadOnly
		{
			get { return isReadOnly; }
		}

		/// <inheritdoc cref="ILogicalItem.Children" />
		public override IReadOnlyCollection<ILogicalItem> Children
		{
			get { return children; }
		}

		/// <inheritdoc cref="ICompositeDiagramItem.AsReadOnly" />
		public ICompositeDiagramItem AsReadOnly()
		{
			// The copy gets its own child set, so later changes to this group's membership do not
			// reach it; Add, Remove and Clear on it throw.
			return new CompositeDiagramItem
			{
				isReadOnly = true,
				children = new DiagramItemHasSetCollection(children),
				position = position,
				size = size,
				bounds = bounds,
				zIndex = zIndex,
				Graph = Graph,
				Parent = Parent
			};
		}

		void ICollection<IDiagramItem>.CopyTo(IDiagramItem[] array, int arrayIndex)
		{
			((ICollection<IDiagramItem>)children).CopyTo(array, arrayIndex);
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((IEnumerable)children).GetEnumerator();
		}

		/// <inheritdoc />
		public override void ReceiveMessage(DiagramMessage message)
		{
			base.ReceiveMessage(message);

			// Children are asked in order and the loop stops as soon as any of them, or the base
			// handler, marks the message handled.
			foreach (var child in Children)
			{
				if (message.Handled)
				{
					break;
				}

				child.ReceiveMessage(message);
			}
		}

		/// <inheritdoc cref="ICollection{T}.Add" />
		public void Add(IDiagramItem item)
		{
			if (isReadOnly)
			{
				throw new NotSupportedException("The collection is read-only.");
			}

			// Adding an item already present returns false and raises no events.
			if (children.Add(item))
			{
				OnChildAdded(item);
				NotifyCollectionChanged(
					new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));

				// changing available properties, so raise notification
				UpdateAvailableProperties();
				// An empty property name tells binding listeners that every property may have
				// changed, because the shared values depend on the new child set.
				NotifyPropertyChanged(string.Empty);
			}
		}

		/// <inheritdoc cref="ICollection{T}.Clear" />
		public void Clear()
		{
			if (isReadOnly)
			{
				throw new NotSupportedException("The collection is read-only.");
			}

			var availablePropertiesInitiallySet = AvailableProperties.ToArray();

			var hasChildren = children.Count > 0;
			if (hasChildren)
			{
				// A copy is taken so OnChildRemoved may change the collection without breaking the
				// enumeration. The Reset below carries no old items, so the children are
				// unsubscribed here.
				foreach (var child in children.Cast<IDiagramItem>().ToArray())
				{
					OnChildRemoved(child);
					child.PropertyChanged -= OnChildPropertyChanged;
				}
			}
			children.Clear();

			if (hasChildren)
			{
				NotifyCollectionChanged(
					new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

				// changing available properties, so raise notification
				UpdateAvailableProperties();
				NotifyPropertyChanged(string.Empty);
			}
		}

		/// <inheritdoc cref="ICollection{T}.Contains" />
		public bool Contains(IDiagramItem item)
		{
			return children.Contains(item);
		}

		/// <inheritdoc cref="ICollection{T}.Remove" />
		public bool Remove(IDiagramItem item)
		{
			if (isReadOnly)
			{
				throw new NotSupportedException("The collection is read-only.");
			}

			var availablePropertiesInitiallySet = AvailableProperties.ToArray();

			var result = children.Remove(item);
			if (result)
			{
				OnChildRemoved(item);
				NotifyCollectionChanged(
					new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item));

				// changing available properties, so raise notification
				UpdateAvailableProperties();
				NotifyPropertyChanged(string.Empty);
			}

			return result;
		}

		/// <inheritdoc cref="IEnumerable{T}.GetEnumerator" />
		public IEnumerator<IDiagramItem> GetEnumerator()
		{
			return (IEnumerator<IDiagramItem>)children.GetEnumerator();
		}

		/// <inheritdoc />
		public virtual void Serialize(XmlSerializationInfo info)
		{
			info.AddProperty("Bounds", Bounds);
			info.AddProperty("ZIndex", ZIndex);
			if (IsLocked)
			{
				info.AddProperty("IsLocked", IsLocked);
			}
			foreach (var item in children.OfType<IXmlSerializable>())
			{
				info.AddSubitem(item);
			}
		}

		/// <inheritdoc />
		public virtual void Deserialize(XmlSerializationInfo info)
		{
			// Batching keeps each Add from recomputing bounds; the saved Bounds read below become
			// Position and Size as well.
			batchingUpdates = true;
			foreach (var item in info.GetSubitems<IDiagramItem>(info.DiagramItemFactory).OfType<IDiagramItem>())
			{
				Add(item);
			}
			batchingUpdates = false;

			Bounds = info.ReadRectProperty("Bounds", true);
			Position = Bounds.Location;
			Size = Bounds.Size;

			ZIndex = info.ReadIntProperty("ZIndex");
			// IsLocked is written only when true, so its absence on load leaves the default
			// unlocked state.
			if (info.ContainsProperty("IsLocked"))
			{
				IsLocked = info.ReadBoolProperty("IsLocked");
			}
		}

		/// <inheritdoc />
		public void Deserialize(TacSerializationInfo info)
		{
			throw new NotSupportedException();
		}

		IDisposable ICollectionDeferrable.DeferCollectionChanged(NotifyCollectionChangedEventArgs args)
		{
			return new UpdateContext(this, args);
		}

		/// <summary>
		/// Called when the item's <see cref="P:Position"/> changes. 
		/// </summary>
		/// <param name="oldPosition">The old position, or <see cref="F:EmptyPosition"/> when this is the initial value.</param>
		/// <param name="newPosition">The new position.</param>
		protected virtual void OnPositionChanged(PointF oldPosition, PointF newPosition)
		{
		}

		/// <summary>
		/// Called when the item's <see cref="P:Size"/> changes. 
		/// </summary>
		/// <param name="oldSize">The old size, or <see cref="F:EmptySize"/> when this is the initial value.</param>
		/// <param name="newSize">The new size.</param>
		protected virtual void OnSizeChanged(SizeF oldSize, SizeF newSize)
		{
		}

		/// <summary>
		/// Called when the item's <see cref="P:ZIndex"/> changes. 
		/// </summary>
		/// <param name="oldZIndex">The old Z-index.</param>
		/// <param name="newZIndex">The new Z-index.</param>
		protected virtual void OnZIndexChanged(int oldZIndex, int newZIndex)
		{
		}

		/// <summary>
		/// Called when the item's <see cref="P:BorderColor"/> changes. 
		/// </summary>
		/// <param name="oldBorderColor">The old border color.</param>
		/// <param name="newBorderColor">The new border color.</param>
		protected virtual void OnBorderColorChanged(Color? oldBorderColor, Color? newBorderColor)
		{
		}

		/// <summary>
		/// Called when the item's <see cref="P:BorderThickness"/> changes. 
		/// </summary>
		/// <param name="oldBorderThickness">The old border thickness.</param>
		/// <param name="newBorderThickness">The new border thickness.</param>
		protected virtual void OnBorderThicknessChanged(float? oldBorderThickness, float? newBorderThickness)
		{
		}

		/// <summary>
		/// Called when the item's <see cref="P:Background"/> changes. 
		/// </summary>
		/// <param name="oldBackground">The old background.</param>
		/// <param name="newBackground">The new background.</param>
		protected virtual void OnBackgroundChanged(Color? oldBackground, Color? newBackground)
		{
		}

		/// <summary>
		/// Called when the item's <see cref="P:IsLocked"/> changes. 
		/// </summary>
		/// <param name="old">The old value.</param>
		/// <param name="value">The new value.</param>
		protected virtual void OnIsLockedChanged(bool old, bool value)
		{
			if (Graph == null)
			{
				return;
			}

			// Locking drops the group from the current selection; with no Graph attached there is
			// nothing to update.
			Graph.SelectionService.RemoveFromSelection(this);
		}

		/// <summary>
		/// Notifies observers of <see cref="P:CollectionChanged"/> that the collection has changed.
		/// </summary>
		/// <param name="args">An <see cref="T:System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> describing the event.</param>
		protected virtual void NotifyCollectionChanged(NotifyCollectionChangedEventArgs args)
		{
			// Bounds are recomputed on each change except while Deserialize adds children in bulk
			// or a state is being restored; Deserialize sets the bounds itself once all children
			// are in.
			if (!batchingUpdates && !restoringState)
			{
				UpdateBoundingRectangle();
			}

			if (!restoringState)
			{
				// A single child lends its angle to the group; any other count, including zero,
				// reads as unrotated. Visibility and printability are true only when every child
				// has them, which on an empty group is true.
				RotationAngle = children.Count == 1 ? children.Cast<IDiagramItem>().First().RotationAngle : 0;
				IsVisible = this.All(c => c.IsVisible);
				IsPrintable = this.All(c => c.IsPrintable);
			}

			// need to subscribe/unsubscribe from newly added/removed items as we listen on 
			// property changes as well
			if (args.OldItems != null)
			{
				foreach (var child in args.OldItems.OfType<INotifyPropertyChanged>())
				{
					child.PropertyChanged -= OnChildPropertyChanged;
				}
			}
			if (args.NewItems != null)
			{
				foreach (var child in args.NewItems.OfType<INotifyPropertyChanged>())
				{
					child.PropertyChanged += OnChildPropertyChanged;
				}
			}

			if (!suppressNotification)
			{
				NotifyPropertyChanged("Item[]");
			}

			if (!suppressCollectionChanged && CollectionChanged != null)
			{
				CollectionChanged(this, args);
			}
		}

		/// <summary>
		/// Returns a <see cref="T:System.Drawing.RectangleF"/> that bounds this item. This is the union of all <see cref="P:IDiagramItem.Bounds"/>
		/// of all items in this collection.
		/// </summary>
		/// <returns>A <see cref="T:System.Drawing.RectangleF"/> representing the bounding rectangle.</returns>
		protected virtual RectangleF GetBoundingRect()
		{
			// An empty group reports the sentinel rectangle at positive infinity with
			// negative-infinity size, which callers can tell apart from any real rectangle.
			if (!this.Any())
			{
				return EmptyBounds;
			}

			var first = this.First();
			if (Count == 1)
			{
				return first.Bounds;
			}

			return this.Select(i => i.Bounds).Union();
		}

		private void OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!suppressNotification)
			{
				switch (e.PropertyName)
				{
					case nameof(Bounds):
						UpdateBoundingRectangle();
						break;
					case nameof(IsVisible):
						IsVisible = this.All(c => c.IsVisible);
						break;
					case nameof(IsPrintable):
						IsPrintable = this.All(c => c.IsPrintable);
						break;
				}
			}
			// A child's property change is forwarded under the same name only when this group
			// lists that name as available and it is not one of the group's own names, so
			// observers of the shared property see the change.
			if (!nonExposedProperties.Contains(e.PropertyName) && AvailableProperties.Contains(e.PropertyName))
			{
				NotifyPropertyChanged(e.PropertyName);
			}
		}

		private void UpdateBoundingRectangle()
		{
			var bounds = GetBoundingRect();
			Position = bounds.Location;
			Size = bounds.Size;
			Bounds = bounds;
		}

		/// <summary>
		/// Called when an item is added to the collection.
		/// </summary>
		/// <param name="item">The added item.</param>
		protected virtual void OnChildAdded(ILogicalItem item)
		{
		}

		/// <summary>
		/// Called when an item is removed from the collection.
		/// </summary>
		/// <param name="item">The removed item.</param>
		protected virtual void OnChildRemoved(ILogicalItem item)
		{
		}

		void IDiagramItem.ToggleSelected(bool isSelected)
		{
			foreach (IDiagramItem child in children)
			{
				child.ToggleSelected(isSelected);
			}
			NotifyPropertyChanged("IsSelected");
		}

		void IDiagramItem.ToggleLock(bool value)
		{
			IsLocked = value;
		}

		void IDiagramItem.ToggleIsVisible(bool value)
		{
			IsVisible = value;
			
			// Children are toggled with suppression on, so their own IsVisible changes do not
			// re-aggregate the value just set on the group.
			suppressNotification = true;
			foreach (var child in this)
			{
				child.ToggleIsVisible(value);
			}
			suppressNotification = false;
		}

		void IDiagramItem.ToggleIsPrintable(bool value)
		{
			IsPrintable = value;

			// Same ordering as ToggleIsVisible: the group's value is set first, then children
			// follow without feeding back.
			suppressNotification = true;
			foreach (var child in this)
			{
				child.ToggleIsPrintable(value);
			}
			suppressNotification = false;
		}

		void IDiagramItem.SetZIndex(int zIndex)
		{
			ZIndex = zIndex;

			foreach (IDiagramItem child in children)
			{
				child.SetZIndex(zIndex);
			}
		}

		/// <summary>
		/// Gets the set of properties that this item makes available to observers of <see cref="IPropertyInformationProvider"/>.
		/// </summary>
		public ISet<string> AvailableProperties
		{
			get
			{
				if (availableProperties == null)
				{
					availableProperties = GetAvailableProperties();
				}
				return availableProperties;
			}
		}

		/// <summary>
		/// Gets the set of properties that this item makes available to observers of <see cref="IPropertyInformationProvider"/>,
		/// with any changes merged in.
		/// </summary>
		/// <returns>The set of properties available on this instance.</returns>
		protected virtual ISet<string> GetAvailableProperties()
		{
			// having a HashSet and adding is faster than using Union() here
			var availableProperties = new HashSet<string>(this.nonExposedProperties);

			foreach (var item in this)
			{
				if (item.AvailableProperties != null)
				{
					availableProperties.UnionWith(item.AvailableProperties);
				}
			}

			return availableProperties;
		}

		private void UpdateAvailableProperties()
		{
			var newAvailableProperties = GetAvailableProperties();
			// AvailableProperties is announced only when the recomputed set differs from the
			// cached one, or when nothing was cached yet.
			if (availableProperties == null || !this.availableProperties.SequenceEqual(newAvailableProperties))
			{
				this.availableProperties = newAvailableProperties;
				NotifyPropertyChanged("AvailableProperties");
			}
		}

		/// <summary>
		/// Gets the value of the specified property on this item.
		/// </summary>
		/// <param name="propertyName">Name of the property whose value to retrieve.</param>
		/// <returns>The value of the specifed property.</returns>
		public virtual object GetPropertyValue(string propertyName)
		{
			if (this.nonExposedProperties.Contains(propertyName))
			{
				// The group's own properties are read directly by reflection; all others are
				// combined from the children that expose that name.
				return this.GetType().GetRuntimeProperty(propertyName).GetValue(this);
			}

			var items = this.Where(p => p.AvailableProperties.Contains(propertyName));
			return this.propertyAggregator.Value.Aggregate(
				items.Select(c => c.GetPropertyValue(propertyName)).ToArray());
		}

		/// <summary>
		/// Updates the position/size of this shape to best fit the specified bounding rectangle.
		/// </summary>
		/// <param name="newBounds">The new bounds in diagram coordinates.</param>
		public DiagramItemState UpdateBounds(RectangleF newBounds)
		{
			// ignore this request, underlying shape's minimum size would be violated
			if (newBounds.Width < DiagramItemAdapter.MinimumSize || newBounds.Height < DiagramItemAdapter.MinimumSize)
			{
				return SaveState();
			}

			var transformMatrix = Matrix.Identity;

			if (!bounds.Width.AreClose(newBounds.Width) || !bounds.Height.AreClose(newBounds.Height))
			{
				var xScale = newBounds.Width / bounds.Width;
				var yScale = newBounds.Height / bounds.Height;
				// Scaling is anchored at the new top-left, and the translation is prepended so it
				// applies first. Example: old bounds (10,10,20,20) to new (30,30,40,40) moves a
				// child at (10,10) to (30,30), then doubles its offset from there.
				transformMatrix.ScaleAt(xScale, yScale, newBounds.X, newBounds.Y);
			}

			if (!bounds.X.AreClose(newBounds.X) || !bounds.Y.AreClose(newBounds.Y))
			{
				var xOffset = newBounds.X - this.bounds.X;
				var yOffset = newBounds.Y - this.bounds.Y;
				transformMatrix.TranslatePrepend(xOffset, yOffset);
			}

			List<DiagramItemState> newState = null;
			var newBounds2 = newBounds;
			if (children.Count > 0)
			{
				newState = new List<DiagramItemState>(Count);
				foreach (IDiagramItem item in children)
				{
					var itemBounds = transformMatrix.Transform(item.Bounds);
					newState.Add(item.UpdateBounds(itemBounds));
				}
				// The final bounds come from what the children actually accepted, not from the
				// request, because a child may adjust or ignore its new rectangle. Null child
				// states are skipped in the union.
				newBounds2 = newState.Where(c => c != null).Select(c => c.Bounds).Union();
			}
			return new DiagramItemState(
				this, newBounds2, newBounds2.Location, newBounds2.Size, angle, newState?.ToArray());
		}

		/// <summary>
		/// Rotates the item by the specified angle, relative to the item's center.
		/// </summary>
		/// <param name="newAngle">New angle, in degrees from the positive X axis.</param>
		public DiagramItemState Rotate(float newAngle)
		{
			var center = bounds.Center();
			return Rotate(newAngle, center);
		}

		/// <summary>
		/// Rotates the item by the specified angle, relative to the specified point.
		/// </summary>
		/// <param name="newAngle">New angle, in degrees from the positive X axis.</param>
		/// <param name="pivot">The pivot point, in diagram coordinates.</param>
		public DiagramItemState Rotate(float newAngle, PointF pivot)
		{
			List<DiagramItemState> newState = null;
			var newBounds = (RectangleF)Rectangle.Empty;
			if (children.Count > 0)
			{
				var rotateAmount = newAngle - angle;
				newState = new List<DiagramItemState>(Count);
				foreach (IDiagramItem item in children)
				{
					// Each child turns by the same delta from the group's current angle, keeping
					// the angles between children. Example: group at 30, request 90, a child at 45
					// becomes 105; the modulo keeps results below 360 in magnitude.
					var childAngle = (item.RotationAngle + rotateAmount) % 360;
					newState.Add(item.Rotate(childAngle, pivot));
				}
				newBounds = newState.Select(c => c.Bounds).Union();
			}
			// With no children the state carries empty bounds at the origin and no child states,
			// but still records the requested angle.
			return new DiagramItemState(this, newBounds, newBounds.Location, newBounds.Size, newAngle, newState?.ToArray());
		}

		/// <summary>
		/// Saves the current state of this item and its children.
		/// </summary>
		/// <returns>The saved state.</returns>
		public DiagramItemState SaveState()
		{
			var childState = children.Count == 0 ? null : new List<DiagramItemState>(Count);
			if (children.Count > 0)
			{
				foreach (IDiagramItem item in children)
				{
					childState.Add(item.SaveState());
				}
			}
			// Child states are captured recursively, so applying this state restores every
			// descendant, not just the group rectangle.
			return new DiagramItemState(this, bounds, position, size, angle, childState?.ToArray());
		}

		/// <summary>
		/// Restores a previously saved state.
		/// </summary>
		/// <param name="state">The state to restore.</param>
		public void ApplyState(DiagramItemState state)
		{
			// Membership is rebuilt only when the saved child set differs, so an ordinary undo of
			// a move does not raise collection events.
			if (state.Children != null && state.Children.Length > 0)
			{
				if (!children.SetEquals(state.Children.Select(c => c.Item)))
				{
					// we need to do this to avoid cyclic collection changed
					restoringState = true;
					// Flag stays set until the deferred Reset is raised, so that event neither
					// recomputes bounds from the children nor resets RotationAngle, IsVisible or
					// IsPrintable; the saved Position, Size, Angle and Bounds are applied directly
					// afterwards.
					using (((ICollectionDeferrable)this).DeferCollectionChanged(
						new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)))
					{
						// A Reset carries no old or new items, so the child subscriptions are moved
						// here rather than in NotifyCollectionChanged.
						foreach (var child in children)
						{
							child.PropertyChanged -= OnChildPropertyChanged;
						}
						this.children.Clear();
						foreach (var item in state.Children)
						{
							children.Add(item.Item);
							item.Item.PropertyChanged += OnChildPropertyChanged;
						}
					}
					restoringState = false;
				}

				// While children apply their states, their Bounds, IsVisible and IsPrintable
				// changes are not re-aggregated here; the group's own values are set from the
				// state just below.
				suppressNotification = true;
				foreach (var child in state.Children)
				{
					child.Apply();
				}
				suppressNotification = false;
			}
			Position = state.Position;
			Size = state.Size;
			RotationAngle = state.Angle;
			Bounds = state.Bounds;
		}

		private class UpdateContext : IDisposable
		{
			private CompositeDiagramItem owner;
			private NotifyCollectionChangedEventArgs args;

			public UpdateContext(CompositeDiagramItem owner, NotifyCollectionChangedEventArgs args)
			{
				this.owner = owner;
				this.args = args;

				// CollectionChanged stays silent while the context is open; Dispose raises the
				// single stored args once, so many child edits surface as one event. The Item[]
				// notification and child subscriptions are not deferred by this flag.
				owner.suppressCollectionChanged = true;
			}

			public void Dispose()
			{
				owner.suppressCollectionChanged = false;

				// The flag is cleared before notifying, otherwise the deferred event itself would
				// be swallowed.
				owner.NotifyCollectionChanged(args);
			}
		}
	}
}
