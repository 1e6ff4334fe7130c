/*
 * A transition event describing an invoice, whose fields are references to workflow properties
 * rather than literal values. SetValues lets the base class handle its own keys, then resolves
 * each property name in a string map through workflow.FindProperty. GetValues writes the names of
 * the referenced properties back under the same keys, so the two methods round-trip through
 * property names.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Welrodex.App.Model;

namespace Welrodex.App.Model
{
    public class IssueInvoiceTransitionEvent : TransitionEvent
    {
        /// <summary>
        /// InvoiceId is the only reference here without a Required attribute.
        /// </summary>
        public IntegerProperty InvoiceId { get; set; }
        [Required(ErrorMessage = "Required 'from' (user) for invoice event")]
        public AddressProperty From { get; set; }
        [Required(ErrorMessage = "Required addressee (user) for invoice event")]
        public AddressProperty To { get; set; }
        [Required(ErrorMessage = "Required article (string) for invoice event")]
        public StringProperty Article { get; set; }
        [Required(ErrorMessage = "Required amount (string) for invoice event")]
        public StringProperty Amount { get; set; }
        [Required(ErrorMessage = "Required currency (string) for invoice event")]
        public StringProperty Currency { get; set; }

        public override void SetValues(Workflow workflow, IDictionary<string, string> values)
        {
            base.SetValues(workflow, values);

            // An absent key leaves the current reference unchanged. If FindProperty returns null
            // or an object of another type, the as cast stores null.
            if (values.ContainsKey("invoice"))
            {
                InvoiceId = workflow.FindProperty(values["invoice"]) as IntegerProperty;
            }
            if (values.ContainsKey("from"))
            {
                From = workflow.FindProperty(values["from"]) as AddressProperty;
            }
            if (values.ContainsKey("to"))
            {
                To = workflow.FindProperty(values["to"]) as AddressProperty;
            }
            if (values.ContainsKey("article"))
            {
                Article = workflow.FindProperty(values["article"]) as StringProperty;
            }
            if (values.ContainsKey("amount"))
            {
                Amount = workflow.FindProperty(values["amount"]) as StringProperty;
            }
            // The currency is read from the key "ccy", not "currency".
            if (values.ContainsKey("ccy"))
            {
                Currency = workflow.FindProperty(values["ccy"]) as StringProperty;
            }
        }
        public override IDictionary<string, string> GetValues()
        {
            // Starts from the base map and overwrites these keys every time, so an unset field
            // writes a null entry instead of leaving the key out.
            var values =  base.GetValues();
            values["from"] = From?.Name;
            values["to"] = To?.Name;
            values["article"] = Article?.Name;
            values["amount"] = Amount?.Name;
            values["ccy"] = Currency?.Name;
            values["invoice"] = InvoiceId?.Name;
            return values;
        }
    }
}
