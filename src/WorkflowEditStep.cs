/*
 * Lists seven workflow editing steps, from Details first to Publish last.
 */
namespace Welrodex.App.Model
{
    public enum WorkflowEditStep
    {
        Details,
        Asset,
        Build,
        Test,
        Summary,
        Audit,
        Publish
    }
}
