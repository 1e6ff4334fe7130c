/*
 * Lists payment fund origins; all members except Workflow carry a Description label, and the label
 * on TransitionCaller reads Caller.
 */
namespace Welrodex.App.Model
{
    public enum PaymentFundsOrigin
    {
        [System.ComponentModel.Description("Caller")]
        TransitionCaller,
        Workflow,
        [System.ComponentModel.Description("Approve allowance")]
        ApproveAllowance,
        [System.ComponentModel.Description("Allowance")]
        Allowance,
    }
}
