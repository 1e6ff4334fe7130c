using Dahomey.Json.Attributes;

namespace Welrodex.App.Model
{
    /// <summary>
    /// An BLOB property (hash for IPFS).
    /// </summary>
    [JsonDiscriminator("BlobProperty")]
    public class BlobProperty : StringProperty
    {
        public override PropertyType Type => PropertyType.Blob;

        public string GetUrl()
        {
            // This builds a gateway URL from the hash kept in Value.
            return "https://" + Value + ".ipfs.w3s.link";
        }
    }
}
