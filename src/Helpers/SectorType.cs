/*
 * Lists the five sector kinds that DiagramDivisor creates.
 */
namespace Welrodex.App.Model.Helpers
{
    public enum SectorType
    {
        State, Transition, Item, Page, GroupTransition
    }
}
