using System.ComponentModel.DataAnnotations;
using Welrodex.App.Model.Validators;

namespace Welrodex.App.Model
{
	/// <summary>
	/// State model
	/// </summary>
	public class State : ITarget
	{
		/// <summary>
		/// Gets or sets the Id
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Gets or sets the name
		/// </summary>
		[Required]
		[ReservedKeywordValidator]
		[StringLength(30)]
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the active status Id
		/// </summary>
		public int? ActiveStatusId { get; set; }
		
		/// <summary>
		/// Gets or sets the owner
		/// </summary>
		public AddressProperty Owner { get; set; }

		/// <summary>
		/// Active when this state's id equals the status id set on it by SetActiveStatus; null
		/// never matches.
		/// </summary>
		public bool IsActive()
		{
			return Id == ActiveStatusId;
		}

		/// <summary>
		/// A plain state is its own target.
		/// </summary>
		public State? GetState()
		{
			return this;
		}
	}
}
