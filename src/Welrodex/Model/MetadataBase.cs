namespace Welrodex.Model
{
    /// <summary>
    /// A stored metadata record, identified by its Id.
    /// </summary>
    public abstract class MetadataBase : ResponseBase
    {
        public string Id { get; set; }
    }
}
