/*
 * Declares a settable Name and a GetState method returning a State.
 */
namespace Welrodex.App.Model
{
    public interface ITarget
    {
        string Name { get; set; }
        State GetState();
    }
}
