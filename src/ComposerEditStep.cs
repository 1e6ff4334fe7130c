/*
 * Lists four composer editing steps, from Group first to Share last.
 */
namespace Welrodex.App.Model
{
    public enum ComposerEditStep
    {
        Group,
        Visuals,
        Pages,
        Share
    }
}
