/*
 * Lists subscription states; None is the default zero value.
 */
namespace Welrodex.App.Model
{
    public enum SubscriptionStatus
    {
        None,
        Subscribed,
        Trial,
        Locked
    }
}
