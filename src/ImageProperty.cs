using Dahomey.Json.Attributes;

namespace Welrodex.App.Model
{
    /// <summary>
    /// An image property (hash for IPFS).
    /// </summary>
    [JsonDiscriminator("ImageProperty")]
    public class ImageProperty : BlobProperty
    {
        /// <summary>
        /// The same hash storage as BlobProperty, with only the type tag changed.
        /// </summary>
        public override PropertyType Type => PropertyType.Image;
    }
}
