/*
 * Prism event whose payload pairs a data-source target with a callback that receives a DataView.
 */
using System;
using TalbeRia.Core.Diagrams.Base;
using TalbeRia.Core.Diagrams.Data;
using Prism.Events;

namespace TalbeRia.App.EditModule.Events
{
    public class BarcodeDataRequest : PubSubEvent<Tuple<IDataSourceTarget, Action<DataView>>>
    {
    }
}
