using Welrodex.Model;
using Welrodex.Model.Services;

namespace Welrodex.App.Model
{
    public static class NetworkServiceExtensions
    {
        public static string GetPriceCharacter(this NetworkService service, Workflow workflow, WorkflowMetadata metadata)
        {
            // 1. Use the .Currency character that might be declared on the Workflow
            // 2. If none is manually set, by developer, use the default currency of whatever blockchain you are on.
            return workflow.Currency?.Symbol ?? service.GetNativeCurrency(metadata.SelectedChain, metadata.SelectedBlockchainKind).Symbol;
        }
    }
}
