/*
 * Composite diagram item that groups child items and keeps a SubitemInformation entry for each
 * child, keyed by the child. During XML serialization it hooks the info's per-item events, so each
 * child's entry is written alongside that child and rebuilt when read back. Commands sent to the
 * group are forwarded to its children, and adding or removing a child sets or clears that child's
 * Graph and Parent.
 */
namespace TalbeRia.Controls.Diagrams {
	#region -- Using directives ---------------------
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Input;

	using Core.Diagrams;
	using Core.Diagrams.Base;
	using Core.Diagrams.Items;
	using Core.Diagrams.Serialization;
	using Core.Diagrams.Services;

	using Visuals;

	#endregion //Using directives

	public class GroupDiagramItem : CompositeDiagramItem, ICommandExecutor, IGroupDiagramItem {

		#region -- Fields --

		/// <summary>
		/// Null after the parameterless constructor until Deserialize assigns it; serialization and
		/// GetSubitemInformation expect an entry for every child.
		/// </summary>
		IReadOnlyDictionary<IDiagramItem, SubitemInformation> subitemInformation;

		#endregion //Fields

		#region -- Ctors --

		public GroupDiagramItem() {

		}

		public GroupDiagramItem(IReadOnlyDictionary<IDiagramItem, SubitemInformation> subitemInformation) {
			this.subitemInformation = subitemInformation;
		}

		#endregion //Ctors

		#region -- Overrides --

		public override String ElementName {
			get {
				return "group";
			}
		}

		#endregion //Overrides

		#region -- ICommandExecutor impl --

		/// <summary>
		/// Passes the same command, parameter and aggregator to each child that implements
		/// ICommandExecutor, in enumeration order; other children are skipped.
		/// </summary>
		public void ExecuteCommand(ICommand command, Object parameter, ICommandAggregator aggregator) {
			var commandExecutors = this.OfType<ICommandExecutor>();
			foreach(var commandExecutor in commandExecutors) {
				commandExecutor.ExecuteCommand(command, parameter, aggregator);
			}
		}

		#endregion //ICommandExecutor impl

		#region -- Serialization --

		public override void Serialize(XmlSerializationInfo info) {
			Action<ISerializable, XmlSerializationInfo> itemSerializedHandler = OnItemSerialized;
			// The handler is attached only around the base call, so only items serialized inside
			// this group get a subitemInformation property.
			info.ItemSerialized += itemSerializedHandler;
			base.Serialize(info);
			info.ItemSerialized -= itemSerializedHandler;
		}

		void OnItemSerialized(ISerializable item, XmlSerializationInfo itemInfo) {
			var subInfo = this.subitemInformation[item as IDiagramItem].Serialize();
			itemInfo.AddProperty("subitemInformation", subInfo);
		}

		/// <summary>
		/// Entries are collected into a fresh dictionary that replaces the field only after base
		/// deserialization finishes; Dictionary.Add throws if the same child is reported twice.
		/// </summary>
		public override void Deserialize(XmlSerializationInfo info) {
			Dictionary<IDiagramItem, SubitemInformation> subitemInformation = new Dictionary<IDiagramItem, SubitemInformation>();

			Action<ISerializable, XmlSerializationInfo> itemDeserialized = (item, inf) =>
			{
				var subInfo = SubitemInformation.Deserialize(inf.ReadStringProperty("subitemInformation"));
				subitemInformation.Add(item as IDiagramItem, subInfo);
			};
			info.ItemDeserialized += itemDeserialized;
			base.Deserialize(info);
			info.ItemDeserialized -= itemDeserialized;

			this.subitemInformation = subitemInformation;
		}

		#endregion //Serialization

		#region -- IGroupDiagramItem Members --

		public SubitemInformation GetSubitemInformation(IDiagramItem subitem) {
			return subitemInformation[subitem];
		}

		#endregion //IGroupDiagramItem Members

		#region -- Event Handlers --

		protected override void OnChildAdded(ILogicalItem item) {
			item.Graph = ((ILogicalItem)this).Graph;
			item.Parent = this;
		}

		protected override void OnChildRemoved(ILogicalItem item) {
			item.Graph = null;
			item.Parent = null;
		}

		#endregion //Event Handlers
	}
}
