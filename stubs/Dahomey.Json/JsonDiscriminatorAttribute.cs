// Stand-in for the Dahomey.Json package, which no registry here serves.
namespace Dahomey.Json.Attributes
{
    /// <summary>
    /// The value written in the discriminator member for objects of this class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class JsonDiscriminatorAttribute : Attribute
    {
        public JsonDiscriminatorAttribute(string discriminator)
        {
            Discriminator = discriminator;
        }

        public string Discriminator { get; }
    }
}
