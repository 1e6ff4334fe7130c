/*
 * Base for transition events that round-trip their standard, version and event fields through a
 * string dictionary.
 */
using System.Collections.Generic;
using Welrodex.App.Model;
using Welrodex.Model.Helpers;

namespace Welrodex.App.Model
{
	public abstract class TransitionEvent
	{
		public string? Standard { get; set; }
	
		public string? Version { get; set; }
	
		public string? Event { get; set; }

		/// <summary>
		/// Reads the three keys that GetValues writes; if any of them is missing, the dictionary
		/// indexer throws.
		/// </summary>
		public virtual void SetValues(Workflow workflow, IDictionary<string, string> values)
		{
			this.Standard = values["standard"];
			this.Version = values["version"];
			this.Event = values["event"];
		}
		
		/// <summary>
		/// Virtual, so derived events can add their own keys next to these three.
		/// </summary>
		public virtual IDictionary<string, string> GetValues()
		{
			return new Dictionary<string, string>() { { "standard", this.Standard }, { "version", this.Version }, { "event", this.Event } };
		}
	}
}
