/*
 * Models one step that runs a list of tasks, optionally tied to a Transition object that JSON
 * skips. While that Transition is attached, its name and properties take priority; without it, the
 * stored transition name and the static properties alone are used, so an instance read back from
 * JSON still has a name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Welrodex.App.Model
{
    public class GroupTransition
    {
        public GroupTransition()
        {
            Tasks = new List<GroupTask>();
            StaticProperties = new List<Property>();
        }

        public GroupTransition(Transition transition) : this()
        {
            Transition = transition;
        }
        
        [JsonIgnore]
        public Transition Transition { get; set; }

        /// <summary>
        /// Each constructed instance gets a new GUID string unless the setter replaces it.
        /// </summary>
        public string Id { get; set; } = System.Guid.NewGuid().ToString();
        public IList<GroupTask> Tasks { get; set; }
        public IList<Property> StaticProperties { get; set; }
        
        public IEnumerable<Property> GetAllProperties()
        {
            // Static properties come first, then the transition's own; a null Transition or a null
            // property list adds nothing.
            return StaticProperties.Concat(Transition?.Properties ?? new List<Property>());
        }

        string _transitionName;

        public string TransitionName
        {
            get => Transition?.Name ?? _transitionName;
            set => _transitionName = value;
        }

        string _label;

        public string Label
        {
            get => !string.IsNullOrWhiteSpace(_label) ? _label : TransitionName;
            set
            {
                // Setting empty or the transition name clears it, so Label falls back to
                // TransitionName and no duplicate is stored.
                if (string.IsNullOrWhiteSpace(value) || value == TransitionName)
                {
                    _label = null;
                }
                else
                {
                    _label = value;
                }
            }
        }
    }
}
