/*
 * Chooses Row or Column; Row is the default zero value.
 */
namespace Welrodex.App.Model
{
    public enum LayoutItemDirection
    {
        Row,
        Column
    }
}
