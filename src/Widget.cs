/*
 * Describes widgets placed on pages: a registration with keyed inputs and buttons, buttons that
 * expose the group transitions they run, and the layout item that puts a registration on a page
 * and links it to a workflow. CloneNew copies a registration as a new template: titles and inputs
 * carry over, but button transitions are not copied and the clone gets a fresh Id. The layout item
 * finds its load target and label by following the first load button's first transition.
 */
using System.Collections.Generic;
using System.Linq;
using Dahomey.Json.Attributes;
using System.Text.Json.Serialization;


namespace Welrodex.App.Model
{
    public class WidgetInput
    {
        public string Key { get; set; }
        public bool IsMultiLine { get; set; }
        public string Value { get; set; }

        public WidgetInput CloneNew() => new WidgetInput()
        {
            Key = Key,
            IsMultiLine = IsMultiLine,
            Value = Value
        };
    }

    public abstract class WidgetButton
    {
        protected WidgetButton()
        {
        }

        public string Title { get; set; }
        public abstract IEnumerable<GroupTransition> GetGroupTransitions();
        public abstract WidgetButton CloneNew();
    }

    [JsonDiscriminator("WidgetLoadButton")]
    public class WidgetLoadButton : WidgetButton
    {
        public WidgetLoadButton()
        {
            // Every load button starts with one transition named "Load item" and no tasks.
            GroupTransition = new GroupTransition
            {
                Tasks = new List<GroupTask>(),
                TransitionName = "Load item"
            };
        }

        public IntegerProperty ForeignKeyId { get; set; }
        public GroupTransition GroupTransition { get; set; }

        public override IEnumerable<GroupTransition> GetGroupTransitions()
        {
            yield return GroupTransition;
        }
        
        /// <summary>
        /// Only Title is copied; the clone gets a fresh default transition and no ForeignKeyId.
        /// </summary>
        public override WidgetButton CloneNew() => new WidgetLoadButton()
        {
            Title = Title
        };
    }

    [JsonDiscriminator("WidgetAutoButton")]
    public class WidgetAutoButton : WidgetButton
    {
        public WidgetAutoButton()
        {
            GroupTransitions = new List<GroupTransition>();
        }

        public IList<GroupTransition> GroupTransitions { get; set; }

        public override IEnumerable<GroupTransition> GetGroupTransitions()
        {
            return GroupTransitions;
        }
        
        /// <summary>
        /// Only Title is copied, so the clone starts with no transitions.
        /// </summary>
        public override WidgetButton CloneNew() => new WidgetAutoButton()
        {
            Title = Title
        };
    }

    public class WidgetRegistration
    {
        public WidgetRegistration()
        {
            Buttons = new List<WidgetButton>();
            Inputs = new List<WidgetInput>();
            States = new List<string>();
            Properties = new List<string>();
        }

        public string Id { get; set; } = System.Guid.NewGuid().ToString();
        public string Key { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public IList<WidgetInput> Inputs { get; set; }
        public IList<WidgetButton> Buttons { get; set; }
        public IList<string> States { get; set; }
        public IList<string> Properties { get; set; }

        /// <summary>
        /// Id is not set here, so the initializer's new GUID applies; States and Properties start
        /// empty.
        /// </summary>
        public WidgetRegistration CloneNew() => new WidgetRegistration()
        {
            Key = Key,
            Name = Name,
            Type = Type,
            Buttons = new List<WidgetButton>(Buttons.Select(x => x.CloneNew())),
            Inputs =  new List<WidgetInput>(Inputs.Select(x => x.CloneNew())),
            States = new List<string>(),
            Properties = new List<string>(),
        };

        public T GetInputOrDefault<T>(string key, T value)
        {
            var input = Inputs.FirstOrDefault(x => x.Key == key);
            // With Value "3" and T int this returns 3; the default is used only when no input has
            // the key, duplicates resolve to the first, and a value that cannot convert to T
            // throws.
            return input != null ? (T)System.Convert.ChangeType(input.Value, typeof(T)) : value;
        }
    }
    
    [JsonDiscriminator("WidgetLayoutItem")]
    public class WidgetLayoutItem : LayoutItem
    {
        private string _workflowUrl;
        private Workflow _workflow;

        public WidgetRegistration Widget { get; set; }

        [JsonIgnore]
        public WorkflowMetadata WorkflowMetadata { get; set; }

        [JsonIgnore]
        public Workflow Workflow 
        {
            get => _workflow;
            set
            {
                // The URL is refreshed from the workflow, so assigning null also clears the stored
                // URL.
                _workflow = value;
                WorkflowUrl = _workflow?.Url;
            }
        }
        
        public string WorkflowUrl 
        { 
            // A linked workflow's URL wins; an item read from JSON has only the stored URL, since
            // Workflow is skipped.
            get => Workflow?.Url ?? _workflowUrl; 
            set => _workflowUrl = value;
        }

        public Page GetLoadButtonLink()
        {
            // Null when there is no widget, load button, transition or OpenPageTask along the
            // chain.
            return GetLoadButton()?.Page;
        }

        public OpenPageTask GetLoadButton()
        {
            return Widget?.Buttons.OfType<WidgetLoadButton>().FirstOrDefault()
                ?.GetGroupTransitions().FirstOrDefault()?.Tasks.OfType<OpenPageTask>().FirstOrDefault();
        }

        public string GetLoadButtonText()
        {
            // Label falls back to the transition name, so an untouched load button reads "Load
            // item".
            return Widget?.Buttons.OfType<WidgetLoadButton>().FirstOrDefault()?.GetGroupTransitions().FirstOrDefault()?.Label;
        }

        /// <summary>
        /// Flattens every button's transitions in button order; empty when Widget is null.
        /// </summary>
        public IEnumerable<GroupTransition> GetGroupTransitions() => Widget?.Buttons.SelectMany(b => b.GetGroupTransitions()) ?? Enumerable.Empty<GroupTransition>();
    }
}
