// Stand-in for the outside EventAggregatorModel library (not served by any registry): the marker
// of what can be published through the EventAggregator.
namespace EventAggregatorModel
{
    public interface IEventAggregatorItem
    {
    }
}
