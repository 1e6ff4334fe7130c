namespace Welrodex.Model
{
    /// <summary>
    /// The signed-in user's session, as a profile is compared against it.
    /// </summary>
    public class UserSession
    {
        public ProfileClaims Claims { get; set; }
        public bool AaEnabled { get; set; }
    }
}
