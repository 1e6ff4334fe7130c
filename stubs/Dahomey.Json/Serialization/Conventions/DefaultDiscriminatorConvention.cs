// Stand-in for the Dahomey.Json package, which no registry here serves.
using System.Text.Json;

namespace Dahomey.Json.Serialization.Conventions
{
    /// <summary>
    /// Names the member that carries an object's discriminator.
    /// </summary>
    public interface IDiscriminatorConvention
    {
        string MemberName { get; }
    }

    public class DefaultDiscriminatorConvention<T> : IDiscriminatorConvention
    {
        public DefaultDiscriminatorConvention(JsonSerializerOptions options, string memberName)
        {
            MemberName = memberName;
        }

        public string MemberName { get; }
    }
}
