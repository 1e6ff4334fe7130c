/*
 * Plain data object with no behaviour: an X and Y position, a Span starting at 1, text, a
 * SectorType, and references to transition, page, state, next state, next page and widget objects.
 */
using Welrodex.App.Model.Helpers;

namespace Welrodex.App.Model
{
    public class Sector
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Span { get; set; } = 1;
        public string Text { get; set; }
        public SectorType Type { get; set; }
        public Transition Transition { get; set; }
        public GroupTransition GroupTransition { get; set; }
        public Page Page { get; set; }
        public State NextState { get; set; }
        public Page NextPage { get; set; }
        public State State { get; set; }
        public WidgetLayoutItem Widget { get; set; }
    }
}
