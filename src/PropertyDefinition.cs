/*
 * Describes a named, typed property that is active by default and can be read-only.
 */
namespace Welrodex.App.Model;

public class PropertyDefinition
{
    public string Name { get; set; }
    public bool IsActive { get; set; } = true;

    public PropertyType Type { get; set; }

    public bool IsReadOnly { get; set; }

    public string? Description { get; set; }
}
