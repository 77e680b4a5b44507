/*
 * Carries a chosen history Site as an event payload, set once in the constructor and read-only
 * afterwards.
 */
using Domain.Models.History;

namespace Presentation.ViewModel.Events.History;

public class SiteSelectedEvent
{
    public SiteSelectedEvent(Site site)
    {
        Site = site;
    }

    public Site Site { get; }
}
