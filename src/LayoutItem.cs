/*
 * Abstract base for every node in a page layout tree.
 */
namespace Welrodex.App.Model
{
    public abstract class LayoutItem
    {
        protected LayoutItem()
        {
        }
    }
}
