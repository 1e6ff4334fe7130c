/*
 * Lightweight reference to a workflow by URL, name and object text.
 */
namespace Welrodex.App.Model
{
    public class WorkflowRef
    {
        public string Url { get; set; }
        public string Name { get; set; }
        public string Object { get; set; }
    }

}
