namespace Welrodex.Model
{
    /// <summary>
    /// The base of all response types, which polymorphic JSON registers by their discriminator.
    /// </summary>
    public abstract class ResponseBase
    {
    }
}
