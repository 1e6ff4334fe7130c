/*
 * Groups three strings: an account, a signature and a payload.
 */
namespace Welrodex.App.Model;

public class AccountVerification
{
    public string Account { get; set; }
    public string Signature { get; set; }
    public string Payload { get; set; }
}
