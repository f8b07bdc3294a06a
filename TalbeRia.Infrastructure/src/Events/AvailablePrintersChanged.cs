using Prism.Events;
using TalbeRia.Infrastructure.Model;
using System.Collections.Generic;

namespace TalbeRia.Infrastructure.Events
{

    /// <summary>
    /// Prism event that is published when the available printers list has changed.
    /// </summary>
    public class AvailablePrintersChanged : PubSubEvent<IReadOnlyCollection<IxtaVexSuitePrinter>>
    {
    }
}
