/*
 * Pairs a name with an icon, both held as strings.
 */
namespace Welrodex.App.Model;

public class WorkflowIcon
{
    public string Name { get; set; }
    public string Icon { get; set; }
}
