/*
 * Marks a sender reply in the event aggregator; it carries no data of its own.
 */
using EventAggregatorModel;

namespace BraviRa.Objects.Models.EventAggregator;

public class SenderResponse : IEventAggregatorItem
{
}
