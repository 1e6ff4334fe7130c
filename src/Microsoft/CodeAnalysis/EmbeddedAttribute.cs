/*
 * Declares an empty, internal, sealed attribute type named EmbeddedAttribute.
 */
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
