/*
 * Holds a workflow definition, with its properties, states, transitions and metadata, and derives
 * URLs and owner accounts from it. Stored items feed values back in through SetActiveStatus and
 * SetPropertyValues. Cross-workflow references are resolved in two steps: GetRelated lists the
 * URLs to load, then SetRelated swaps placeholders for the loaded workflows.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Web;
using Microsoft.CSharp.RuntimeBinder;
using Welrodex.App.Model.Services;
using Welrodex.Model;
using Welrodex.Model.Helpers;

namespace Welrodex.App.Model
{
	/// <summary>
	///  Workflow model
	/// </summary>
	public class Workflow
	{
		private string? ownerAddress = null;
		/// <summary>
		/// Generated once per instance; its first five characters keep fallback owner account names
		/// distinct per instance and stable across reads.
		/// </summary>
		private Guid uniqueId =  Guid.NewGuid();
		private Currency? _currency;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Workflow"/> class
		/// </summary>
		public Workflow()
		{
			// Collections start empty so that lookups and the Currency setter can iterate them
			// right away.
			Properties = new List<Property>();
			Transitions = new List<Transition>();
			States = new List<State>();
			Dependencies = new List<string>();
			Interfaces = new List<string>();
		}

		[JsonIgnore]
		public string? Url
		{
			get
			{
				return ProjectName.GetUrl();
			}
		}

		public bool IsNativeCurrency
		{
			get
			{
				return Currency?.Address == null;
			}
		}
		
		public Currency? Currency
		{
			get
			{
				return _currency;
			}
			// Pushes the new currency into each MoneyProperty present now; a null value leaves
			// each property's own currency in place.
			set
			{
				_currency = value;
				foreach (var prop in Properties.OfType<MoneyProperty>())
				{
					prop.Currency = value ?? prop.Currency;
				}
			}
		}

		/// <summary>
		/// Gets or sets the project name
		/// </summary>
		public string? ProjectName { get; set; }
        
		/// <summary>
		/// Gets or sets the object name
		/// </summary>
		public string? ObjectName { get; set; }
        
		/// <summary>
		/// Gets or sets the symbol
		/// </summary>
		public string? Symbol { get; set; }

		/// <summary>
		/// Gets or sets the owner address
		/// </summary>
		public string? OwnerAddress
		{
			// A blank stored address falls back to a composed account name that is computed on
			// each read and never stored.
			get
			{
				if (string.IsNullOrWhiteSpace(this.ownerAddress))
				{
					return this.ComposeNewSmartContractAccount();
				}

				return this.ownerAddress;
			}
			set
			{
				this.ownerAddress = value;
			}
		}

		/// <summary>
		/// Gets or sets the states
		/// </summary>
		public IList<State> States { get; set; }

		/// <summary>
		/// Gets or sets the properties
		/// </summary>
		public IList<Property> Properties { get; set; }
		
		/// <summary>
		/// Gets or sets the transitions
		/// </summary>
		public IList<Transition> Transitions { get; set; }
		
		/// <summary>
		/// Gets or sets the interfaces
		/// </summary>
		public IList<string> Interfaces { get; set; }

		/// <summary>
		/// Gets or sets the dependencies
		/// </summary>
		public IList<string> Dependencies { get; set; }

		public bool IsUpgradeable
		{
			get
			{
				return Interfaces.Contains("Initializable");
			}
		}

		/// <summary>
		/// Example: owner "abc" and net "main" give "abc.main".
		/// </summary>
		public string GetOwnerAddressInNetwork(string net)
		{
			return OwnerAddress + "." + net;
		}
		
		/// <summary>
		/// Concatenates "flow", the lowercased member-cased project and object names, and five
		/// characters from the instance Guid.
		/// </summary>
		public string ComposeNewSmartContractAccount()
		{
			return "flow" + ProjectName.ToMemberCase()?.ToLower() + ObjectName.ToMemberCase()?.ToLower() + uniqueId.ToString().Substring(0, 5).ToMemberCase(false).ToLower();
		}

		/// <summary>
		/// Returns null when the item has no status. Otherwise the raw status must parse as an int,
		/// and it is written to every state, so IsActive becomes true only for the state with that
		/// Id; status 2 activates state Id 2.
		/// </summary>
		public int? SetActiveStatus(WorkflowItem item)
		{
			if (item?.GetString("status") == null)
			{
				return null;
			}

			var status = int.Parse(((dynamic)item).status.ToString());
            foreach (var state in States)
            {
	            state.ActiveStatusId = status;
            }

            return status;
		}
		
		/// <summary>
		/// Returns the first property whose name matches exactly, with case counted.
		/// </summary>
		public Property? FindProperty(PropertyDefinition? propertyDefinition)
		{
			return Properties.FirstOrDefault(x => x.Name == propertyDefinition?.Name);
		}

		public Property? FindProperty(string name)
		{
			if (string.IsNullOrWhiteSpace(name))
			{
				return null;
			}
			
			return Properties.FirstOrDefault(x => x.Name == name);
		}
		
		public T? FindProperty<T>(string name) where T : Property
		{
			if (string.IsNullOrWhiteSpace(name))
			{
				return null;
			}
			
			return Properties.OfType<T>().FirstOrDefault(x => x.Name == name);
		}

		/// <summary>
		/// Reads each property's raw item value under its member-cased name and stores it, typed,
		/// on the property.
		/// </summary>
		public void SetPropertyValues(WorkflowItem? currentItem)
		{
			if (currentItem == null)
			{
				return;
			}
			
			foreach (var property in this.Properties)
			{
				var value = currentItem.GetRawValue(property.Name.ToMemberCase());
				property.SetTypedValue(value);
			}
		}

		
		public Transition? GetMintTransition()
		{
			// Sorting descending on the name test puts a transition named Mint, in any case,
			// first, and the rest follow alphabetically. The first transition that is a private
			// mint is returned.
			return Transitions.OrderByDescending(x => string.Equals(x.Name, "Mint", StringComparison.InvariantCultureIgnoreCase)).ThenBy(x => x.Name)
				.FirstOrDefault(x => x.IsPrivateMint(this));
		}

		public IList<string> GetRelated()
		{
			// Gathers workflow references from foreign keys, remote calls and workflow access
			// rights, dropping blank entries and duplicates so that each related workflow appears
			// once.
			return Properties.OfType<ForeignKeyProperty>().Select(x => x.FlowUrl)
				.Concat(Transitions.SelectMany(t => t.Rpc.Select(rpc => rpc.ExternalWorkflow?.ProjectName)))
				.Concat(Transitions.Select(x => x.AccessRight).OfType<WorkflowAccessRight>().Select(x => x.FlowUrl))
				.Where(x => !string.IsNullOrWhiteSpace(x)).Select(x => x!).Distinct().ToList();
		}
		
		public void SetRelated(IList<Workflow> related)
		{
			foreach (var rpc in Transitions.SelectMany(x => x.Rpc)
				.Where(x => !string.IsNullOrWhiteSpace(x.ExternalWorkflow?.ProjectName) && 
				            !string.IsNullOrWhiteSpace(x.ExternalTransition?.Name)))
			{
				// The placeholder holds the target's project name, which is compared against each
				// loaded workflow's derived Url.
				var relatedWorkflow = related.FirstOrDefault(x => x.Url == rpc.ExternalWorkflow!.ProjectName);
				if (relatedWorkflow != null)
				{
					rpc.ExternalWorkflow = relatedWorkflow;
					// The transition and the parameters are re-resolved by name in the loaded
					// workflow, and names not found there become null.
					rpc.ExternalTransition = rpc.ExternalWorkflow.Transitions
						.FirstOrDefault(x => x.Name == rpc.ExternalTransition!.Name);

					foreach (var rpcParameter in rpc.Parameters)
					{
						rpcParameter.ExternalParameter = rpc.ExternalWorkflow.Properties
							.FirstOrDefault(x => x.Name == rpcParameter.ExternalParameter?.Name);
					}
				}
			}
		}

		public IEnumerable<Property> GetInterfaceProperties()
		{
			// Yields matching properties lazily in metadata order and creates a new
			// MetadataService each time the result is enumerated.
			IList<PropertyDefinition> propertyDefinitions = new MetadataService().GetPropertyDefinitions();
			foreach (var propertyDefinition in propertyDefinitions)
			{
				var property = Properties.FirstOrDefault(x => x.Name == propertyDefinition.Name);
				if (property != null)
				{
					yield return property;
				}
			}
		}
	}
}
