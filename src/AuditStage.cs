/*
 * Lists audit stages from Draft to Done; every member except Draft carries a Description label,
 * and the label on Done reads Audited.
 */
namespace Welrodex.App.Model
{
    public enum AuditStage
    {
        Draft,
        [System.ComponentModel.Description("Waiting to start")]
        InQueue,
        [System.ComponentModel.Description("In progress")]
        InProgress,
        [System.ComponentModel.Description("Fix requested")]
        FixRequested,
        [System.ComponentModel.Description("In review")]
        InReview,
        [System.ComponentModel.Description("Audited")]
        Done
    }
}
