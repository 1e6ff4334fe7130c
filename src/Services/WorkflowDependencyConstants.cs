/*
 * Each constant's value equals its own identifier through nameof, so renaming one changes its
 * value.
 */
namespace Welrodex.App.Model.Services
{
    public static class WorkflowDependencyConstants
    {
        public const string OpenZeppelinV4 = nameof(OpenZeppelinV4);

        public const string OpenZeppelinV5 = nameof(OpenZeppelinV5);
    }
}
