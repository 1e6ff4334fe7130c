/*
 * Describes a payment on a transition: where the funds come from, the target address and the money
 * amount. Validation requires the target and the amount, while the source address is optional.
 */
using System.ComponentModel.DataAnnotations;

namespace Welrodex.App.Model
{
    public class Payment
    {
        public PaymentFundsOrigin FundsOrigin { get; set; }

        [Required(ErrorMessage = "Payment target User or Workflow required")]
        public AddressProperty AddressProperty { get; set; }

        public AddressProperty FromAddressProperty { get; set; }

        [Required(ErrorMessage = "Payment value required")]
        public MoneyProperty ValueProperty { get; set; }
    }
}
