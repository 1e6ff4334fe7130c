/*
 * Chooses List or Grid; List is the default zero value.
 */
namespace Welrodex.App.Model
{
    public enum FlowLayout
    {
        List,
        Grid
    }
}
