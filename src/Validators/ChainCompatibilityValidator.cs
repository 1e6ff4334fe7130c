/*
 * Decides whether a workflow can be deployed to NEAR, returning false with a reason at the first
 * failure. Interfaces are checked before the currency, so when both fail the interface message is
 * the one given.
 */
using System.Linq;
using Welrodex.App.Model.Services;
using Welrodex.Model;

namespace Welrodex.App.Model.Validators
{
    public static class ChainCompatibilityValidator
    {
        /// <summary>
        /// NEAR chains offer only their own interfaces and no token currencies.
        /// </summary>
        public static bool IsNearSupported(Workflow workflow, out string? reason)
        {
            // Which interface names NEAR allows depends on the workflow's dependencies as well as
            // on the chain.
            var nearInterfaces = new MetadataService().GetInterfaces(Blockchain.NEAR, workflow.Dependencies).Select(x => x.Name).ToList();
            var unsupported = workflow.Interfaces.FirstOrDefault(x => !nearInterfaces.Contains(x));
            if (unsupported != null)
            {
                reason = $"Interface {unsupported} is not supported on NEAR";
                return false;
            }

            // A workflow that is not on its native currency pays in a token currency, which NEAR
            // does not offer; Currency is then expected to be set.
            if (!workflow.IsNativeCurrency)
            {
                reason = $"Currency {workflow.Currency!.Symbol} is not supported on NEAR";
                return false;
            }

            reason = null;
            return true;
        }
    }
}
