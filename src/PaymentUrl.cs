namespace Welrodex.App.Model;

/// <summary>
/// The result of starting a payment: the URL to open in a wallet and the session used to follow its
/// progress.
/// </summary>
public class PaymentUrl
{
    /// <summary>
    /// The URL that a user must navigate to using a smart wallet app
    /// </summary>
    public string Url { get; set; }
    
    /// <summary>
    /// The ID of the URL session to track progress
    /// </summary>
    public string SessionId { get; set; }
}
