using Welrodex.App.Model;

// Reads the spec named on the command line, prints its Markdown documentation, then the spec as
// it is written back.
var serializer = new WorkflowSerializer();
var workflow = serializer.Deserialize(File.ReadAllText(args[0]), new WorkflowMetadata().Features);
Console.WriteLine(new HumanReadablePrinter(new EnglishDialect()).Print(workflow, Array.Empty<Workflow>()));
Console.WriteLine(serializer.Serialize(workflow));
