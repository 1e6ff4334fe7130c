namespace Welrodex.Model
{
    /// <summary>
    /// The claims of a profile; compared by reference.
    /// </summary>
    public class ProfileClaims
    {
    }
}
