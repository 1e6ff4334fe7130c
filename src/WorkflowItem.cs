/*
 * Represents one stored record of a workflow as a dynamic object whose members live in a
 * dictionary. Values set through dynamic member access are kept raw, and GetString formats them
 * for display using the owning workflow's states and property types.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Numerics;
using Welrodex.App.Model;
using Welrodex.Model.Helpers;

namespace Welrodex.App.Model
{
    public class WorkflowItem : DynamicObject
    {
        /// <summary>
        /// Keys are the member names used in dynamic access, such as "status" or "id".
        /// </summary>
        private Dictionary<string, object?> dictionary
            = new Dictionary<string, object?>();

        public WorkflowItem(Workflow workflow)
        {
            Workflow = workflow;
        }
        
        public WorkflowItem()
        {
        }
        
        public int Count => dictionary.Count;

        public Workflow Workflow { get; set; }

        public string GetName()
        {
            // Falls back to the object name plus the id, for example "Order 7", when no name is
            // set.
            return GetString("name") ?? $"{Workflow?.ObjectName} {GetId()}";
        }
        
        /// <summary>
        /// A missing or non-numeric id gives zero.
        /// </summary>
        public BigInteger GetId()
        {
            return BigInteger.TryParse(GetString("id"), out var id) ? id : BigInteger.Zero;
        }
                    
        public string? GetString(string property)
        {
            if (!dictionary.TryGetValue(property, out var value))
            {
                return null;
            }

            if (value == null)
            {
                return null;
            }
            
            // Status values become the name of the matching state, or stay as text when no state
            // Id matches.
            if (property == "status" && Workflow != null)
            {
                return Workflow.States.FirstOrDefault(x => long.TryParse(value?.ToString() ?? 0.ToString(), out var id) && x.Id == id)?.Name ?? value.ToString();
            }
            
            if (Workflow != null)
            {
                // Other keys are formatted by the workflow property whose member-cased name equals
                // the key; keys with no match stay as they are.
                var wProp = Workflow.Properties.FirstOrDefault(x => x.Name.ToMemberCase() == property);
                if (wProp != null)
                {
                    value = wProp.Format(this.Workflow, value);
                }
            }

            return value?.ToString();
        }
        
        public object? GetRawValue(string property)
        {
            return dictionary.TryGetValue(property, out var value) ? value : null;
        }
        
        public override bool TryGetMember(GetMemberBinder binder, out object? result)
        {
            var name = binder.Name;
            
            return dictionary.TryGetValue(name, out result);
        }
        
        public override bool TrySetMember(SetMemberBinder binder, object? value)
        {
            dictionary[binder.Name] = value;

            return true;
        }
        
        /// <summary>
        /// Reports the workflow's property names rather than the keys actually stored, so the
        /// listed members and the stored values can differ.
        /// </summary>
        public override IEnumerable<string> GetDynamicMemberNames()
        {
            foreach (var prop in Workflow?.Properties ?? new List<Property>())
            {
                yield return prop.Name.ToMemberCase();
            }
        }
    }
}
