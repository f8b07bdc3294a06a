/*
 * Prism event type whose subscribers receive a Product payload.
 */
using TalbeRia.GHSWizard.Models;
using Prism.Events;

namespace TalbeRia.GHSWizard.Events
{
    public class ProductUpdatedEvent : PubSubEvent<Product>
    {
    }
}
