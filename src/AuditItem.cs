/*
 * Describes one priced line of an audit scope and works out its cost against the rest of that
 * scope. A fixed Cost takes priority. Otherwise the price is a percentage of the summed costs of
 * the LOC items or of the standard items, times the quantity. IsIncluded is stored as Quantity,
 * and mandatory or standard items always read as included.
 */
using System.ComponentModel.DataAnnotations;
using Welrodex.Model.Helpers;

namespace Welrodex.App.Model;

[EitherDecimalAttribute("Percentage", "Cost")]
public class AuditItem
{
    [Required(AllowEmptyStrings = false)] public string Name { get; set; }
    public string? Description { get; set; }
    
    public decimal? Cost { get; set; }
    public decimal? Percentage { get; set; }
    public decimal? LocPercentage { get; set; }
    public bool IsLoc { get; set; }
    public bool IsStandard { get; set; }
    public bool IsMandatory { get; set; }
    public bool IsRecommended { get; set; }

    public int Quantity { get; set; } = 1;

    public bool IsIncluded
    {
        get => IsMandatory || IsStandard || Quantity > 0;
        set
        {
            if (IsMandatory || IsStandard) return;
            // Switching on keeps an existing positive quantity or sets 1; switching off sets 0.
            Quantity = value ? Quantity > 0 ? Quantity : 1 : 0;
        }
    }

    public decimal GetCost(IList<AuditItem> scope, int? quantity = null)
    {
        quantity = quantity ?? Quantity;
        if (quantity <= 0) return 0;

        if (Cost != null)
        {
            return Cost.Value * quantity.Value;
        }

        if (LocPercentage != null)
        {
            // Example: LOC items costing 1000 and 500, LocPercentage 10 and quantity 2 give 1500 ×
            // 0.10 × 2 = 300.
            return scope.Where(x => x.IsLoc)
                        .Sum(x => x.GetCost(scope)) * (LocPercentage.GetValueOrDefault() / 100M) *
                   quantity.Value;
        }

        if (IsStandard)
        {
            throw new NotImplementedException("Standard prices can only be wither Loc or have LocPercentage");
        }

        if (Percentage != null)
        {
            return scope.Where(x => x.IsStandard)
                        .Sum(x => x.GetCost(scope)) * (Percentage.GetValueOrDefault() / 100M) *
                   quantity.Value;
        }

        return 0;
    }
}
