/*
 * Converts between a Workflow model and a semicolon-separated text spec, in both directions.
 * Deserialize cuts the spec on ';' into a header, optional Currency and Dependencies sections, a
 * property list, a state list and one section per transition. It builds properties first, then
 * resolves name references among them, then builds states, and finally transitions that look
 * properties and states up by name. Serialize writes the same layout back. The private Encode and
 * Decode helpers escape characters inside condition, calculation and RPC values that would
 * otherwise be read as section, item or instruction separators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Welrodex.Model;
using Welrodex.Model.Helpers;

namespace Welrodex.App.Model
{
    public class WorkflowSerializer
    {
        /// <summary>
        /// Serialize puts each property on its own line and Deserialize splits the property section
        /// on this value; a '\r' left over from a CRLF break is removed by TrimChars.
        /// </summary>
        private static string NewLine = "\n";
        /// <summary>
        /// Stripped from both ends of nearly every token. Besides whitespace and commas, it removes
        /// the closing ')' left when instruction lists are cut on commas, and the quotes Serialize
        /// puts around state names in transition lines.
        /// </summary>
        private static char[] TrimChars = new char[] { ' ', '\r', '\n', ',', '\t', ')', '\'' };

        /// <summary>
        /// Sections are read by position: header, optional Currency, optional Dependencies,
        /// properties, states, and then one transition per remaining section. Non-numeric ids or
        /// limits, unknown chain, kind or funds-origin names, and unmatched target state names
        /// throw. Unknown property types and unknown event names are dropped without error.
        /// </summary>
        public Workflow Deserialize(string spec, WorkflowFeatures features)
        {
            Workflow workflow = new Workflow();
            // Splitting on ';' here is why Encode turns any ';' inside a value into ':'.
            string[] parts = spec.Split(';');

            //Header
            string[] header = parts[0].Split(":");
            string projectName = header[0].Trim(TrimChars);
            string objectName = header[1].Trim(TrimChars);
            // Serialize always writes a symbol field, so a workflow without a symbol comes back
            // with an empty string here, not null.
            string? symbol = header.Length > 2 ? header[2].Trim(TrimChars) : null;
            // Interfaces are the fourth header field, comma separated. The list is empty when the
            // field is absent or blank.
            List<string> interfaces = header.Length > 3 ? header[3].Split(",").Select(i => i.Trim(TrimChars)).Where(i => !string.IsNullOrEmpty(i)).ToList() : new();

            //Currency
            string currency = parts[1].Trim(TrimChars);
            // A Currency section, when present, is the second section.
            if (currency.StartsWith("Currency:"))
            {
                // Substring(10) skips the nine characters of 'Currency:' plus the space Serialize
                // writes after it.
                string[] currencyParts = currency.Substring(10).Split(',').Select(x => x.Trim(TrimChars)).ToArray();
                // Skip(1) drops parts[0], the header that is already parsed, so the next section
                // moves into parts[1] and the fixed indexes below still work. Example: [header,
                // currency, props, states, t1] becomes [currency, props, states, t1].
                parts = parts.Skip(1).ToArray();
                if (currencyParts.Length == 2)
                {
                    // With two items, the first item is passed for both of the first two arguments
                    // and the decimals default to 18. A single item sets no currency, but the
                    // section is still consumed.
                    workflow.Currency = new Currency(currencyParts[0], currencyParts[0], currencyParts[1], 18);
                }
                else if (currencyParts.Length > 2)
                {
                    // Exactly four items supply the decimals through int.Parse; three items, or
                    // more than four, fall back to 18.
                    workflow.Currency = new Currency(currencyParts[0], currencyParts[1], currencyParts[2], currencyParts.Length == 4 ? int.Parse(currencyParts[3]) : 18);
                }
            }

            //optional Dependencies
            var dependencies = parts[1].Trim(TrimChars);
            // Checked only after the currency step. If Dependencies came before Currency, the
            // Currency section would then be read as the property list.
            if (dependencies.StartsWith("Dependencies:"))
            {
                // Substring(14) skips 'Dependencies:' (13 characters) and the space that follows
                // it.
                string[] dependencyParts = dependencies.Substring(14).Split(',').Select(x => x.Trim(TrimChars)).ToArray();
                // Advances the window again so the property section sits at parts[1] and the
                // states at parts[2].
                parts = parts.Skip(1).ToArray();
                workflow.Dependencies = dependencyParts.ToList();
            }

            //Properties
            List<string> properties = parts[1].Split(NewLine).Select(p => p.Trim(TrimChars)).Where(p => !string.IsNullOrEmpty(p)).ToList();

            //States
            List<string> states = parts[2].Split(',').Select(p => p.Trim(TrimChars)).Where(p => !string.IsNullOrEmpty(p)).ToList();

            //Transitions
            List<string> transitions = parts.Skip(3).Select(p => p.Trim()).Where(p => !string.IsNullOrEmpty(p)).ToList();

            workflow.ObjectName = objectName;
            workflow.ProjectName = projectName;
            workflow.Symbol = symbol;
            workflow.Interfaces = interfaces;
            // Each line of the property section becomes one Property: the name before the first
            // ':', the type word before '(', and the comma-separated options after it. Example:
            // the line 'amount : money(token=payToken,min=1,),' arrives trimmed as 'amount :
            // money(token=payToken,min=1'. That gives name 'amount', type 'money' and options
            // ['token=payToken', 'min=1']. Lines whose type is not a PropertyType name return null
            // and are removed by the filter at the end.
            workflow.Properties = properties.Select(prop =>
            {
                //General
                string propName = prop.Split(':')[0].Trim(TrimChars);
                string propType = prop.Split(':')[1].Split('(')[0].Trim(TrimChars);
                // Needs a '(' after the type word. TrimChars has already removed the trailing
                // '),', so the last option comes out without punctuation.
                List<string> instructions = prop.Split(':')[1].Split('(')[1].Split(',').Select(val => val.Trim(TrimChars)).Where(val => !string.IsNullOrEmpty(val)).ToList();

                // Case-insensitive, so the lower-case type names Serialize writes parse back.
                if (!Enum.TryParse(propType, true, out PropertyType type))
                {
                    return null;
                }
                // Receives workflow.Currency as set by the Currency step above.
                Property workflowProperty = type.ToProperty(workflow.Currency, features);
                workflowProperty.Name = propName;

                //Enum
                if (instructions.Any(v => v.Contains("values=")))
                {
                    // Options are matched by substring, so the 'enumvalues=' option Serialize
                    // writes is found here. An option given to the wrong kind of property is
                    // ignored by the type check.
                    if (workflowProperty is EnumProperty enumProperty)
                    {
                        string valuesConfigItem = instructions.First(v => v.Contains("values="));
                        // Takes the text after the first '=' and splits it on '|'; for example,
                        // 'enumvalues=Low|High' gives ['Low', 'High'].
                        enumProperty.EnumValues = valuesConfigItem.Split('=')[1].Split('|').Select(x => x.Trim(TrimChars)).Where(x => !string.IsNullOrEmpty(x)).ToList();
                    }
                }

                //String
                if (instructions.Contains("notnull=yes"))
                {
                    if (workflowProperty is StringProperty stringProperty)
                    {
                        stringProperty.NonNullOrEmpty = true;
                    }
                }

                //Misc
                if (instructions.Contains("transient=yes"))
                {
                    // These flags need the exact text 'name=yes'; any other value leaves the flag
                    // unset.
                    workflowProperty.Transient = true;
                }
                if (instructions.Contains("indexed=yes"))
                {
                    workflowProperty.IsIndexed = true;
                }
                if (instructions.Contains("shared=yes"))
                {
                    workflowProperty.IsGlobal = true;
                }
                if (instructions.Contains("unique=yes"))
                {
                    workflowProperty.Unique = true;
                }

                //Reference
                if (instructions.Any(v => v.Contains("fk=")))
                {
                    if (workflowProperty is ForeignKeyProperty referenceProperty)
                    {
                        // Only the text between the first and second '=' is kept as the URL.
                        referenceProperty.FlowUrl = instructions.First(v => v.Contains("fk=")).Split('=')[1];
                    }
                }

                //Money
                if (instructions.Any(v => v.Contains("token=")))
                {
                    if (workflowProperty is MoneyProperty moneyProperty)
                    {
                        // Holds only the name for now; it is replaced by the real address property
                        // once all properties exist.
                        moneyProperty.TokenAddress = new AddressProperty { Name = instructions.First(v => v.Contains("token=")).Split('=')[1] };
                    }
                }

                //Numeric
                if (instructions.Any(v => v.Contains("min=")))
                {
                    if(workflowProperty is NumericProperty numericProperty)
                    {
                        string minConfigItem = instructions.First(v => v.Contains("min="));
                        // int.Parse throws on a limit that is not an integer, such as 'min=1.5'.
                        numericProperty.MinValue = int.Parse(minConfigItem.Split('=')[1]);
                    }
                }

                if (instructions.Any(v => v.Contains("max=")))
                {
                    if (workflowProperty is NumericProperty numericProperty)
                    {
                        string maxConfigItem = instructions.First(v => v.Contains("max="));
                        // Same rule as min. Serialize writes both limits, so both read back.
                        numericProperty.MaxValue = int.Parse(maxConfigItem.Split('=')[1]);
                    }
                }

                return workflowProperty;
            }).Where(x => x != null).ToList()!;
            
            //money
            foreach (var moneyProperty in workflow.Properties.OfType<MoneyProperty>().Where(x => x.TokenAddress != null))
            {
                // Runs after the whole property list is built, so a token may name an address
                // property declared later in the spec. If no AddressProperty has that name, the
                // token becomes null.
                moneyProperty.TokenAddress = workflow.Properties.OfType<AddressProperty>().FirstOrDefault(x => x.Name == moneyProperty.TokenAddress!.Name);
            }

            //states
            foreach (string state in states)
            {
                // Each state item is 'id:name' or 'id:name:owner'. Serialize writes '1:Draft:' for
                // a state with no owner, and that empty third field is ignored.
                string[] stateParts = state.Split(":");
                // The id must be an integer, or int.Parse throws.
                State newState = new State { Name = stateParts[1].Trim(TrimChars), Id = int.Parse(stateParts[0].Trim(TrimChars)) };
                if (stateParts.Length > 2)
                {
                    string stateOwner = stateParts[2].Trim(TrimChars);
                    if (!string.IsNullOrEmpty(stateOwner))
                    {
                        // The owner is resolved by name among address properties only; an unknown
                        // name leaves Owner null.
                        newState.Owner = workflow.Properties.OfType<AddressProperty>().FirstOrDefault(p => p.Name == stateOwner);
                    }
                }
                workflow.States.Add(newState);
            }

            //transitions
            List<Transition> transitionResults = transitions.Select(tran =>
            {
                // A transition section reads like 'Draft' => 'Done' : finish (amount,payee) +
                // PAY(...) + ...; TrimChars removes the quotes around the state names.
                var from = tran.Split("=>")[0].Trim(TrimChars);
                var to = tran.Split("=>")[1].Split(":")[0].Trim(TrimChars);

                // The name is the text between the first ':' after '=>' and the following '('.
                var tranName = tran.Split("=>")[1].Split(":")[1].Split("(")[0].Trim(TrimChars);

                // Takes the text from the first '(' up to the first '+', so instructions are
                // excluded and the closing ')' is trimmed. The names are resolved lazily, when
                // result.Properties is assigned.
                IEnumerable<string> transitionPropertyNames = tran.Substring(tran.IndexOf("(") + 1, tran.Length - tran.IndexOf("(") - 1).Split('+')[0].Split(',').Select(x => x.Trim(TrimChars)).Where(p => !string.IsNullOrEmpty(p));

                // Instructions are the '+'-separated pieces after the head. Encode turns '+'
                // inside values into '[plus]', so expressions are not split here.
                List<string> instructions = tran.Split("+").Skip(1).Select(i => i.Trim()).ToList();
                // Only the first non-empty ASSERT_ACCESS counts.
                string? accessProperty = instructions.Where(i => i.Contains("ASSERT_ACCESS")).Select(x => x.Replace("ASSERT_ACCESS(", "").Trim(TrimChars)).FirstOrDefault(p => !string.IsNullOrEmpty(p));
                string? description = instructions.Where(i => i.Contains("DESCRIPTION")).Select(x => x.Replace("DESCRIPTION(", "").Trim(TrimChars)).FirstOrDefault(p => !string.IsNullOrEmpty(p));
                // Each PAY becomes its raw argument list. For example, 'PAY(payee, amount, origin,
                // buyer)' gives ['payee', 'amount', 'origin', 'buyer'] once 'PAY(' and the closing
                // ')' are stripped.
                List<string[]> payments = instructions.Where(i => i.Contains("PAY")).Select(pa => pa.Split(',').Select(x => x.Replace("PAY(", "").Trim(TrimChars)).ToArray()).ToList();
                string? conditionInstruction = instructions.FirstOrDefault(i => i.Contains("CONDITION"));
                // CONDITION arguments are, in order, a name, an encoded condition and a
                // false-state name. Commas inside the condition were encoded to '.', so the split
                // yields those three items.
                string[]? condition = conditionInstruction?.Split(',').Select(x => x.Replace("CONDITION(", "").Trim(TrimChars)).Where(p => !string.IsNullOrEmpty(p)).ToArray();
                // Calculations point at an existing property by name and get null if none matches.
                // Validations instead create a new BooleanProperty carrying the given name.
                IList<PropertyCalculation> calculations = ParseCalc("CALCULATED", propertyName => workflow.Properties.SingleOrDefault(p => p.Name == propertyName)); 
                IList<PropertyCalculation> validations = ParseCalc("VALIDATION", propertyName => new BooleanProperty { Name = propertyName });

                // Lazy, and enumerated once in the RPC loop below.
                IEnumerable<string> rpcs = instructions.Where(i => i.Contains("RPC(")).Select(x => x.Replace("RPC(", "")).Select(x => x.Trim(TrimChars));
                
                IEnumerable<string> events = instructions.Where(i => i.Contains("EVENT(")).Select(x => x.Replace("EVENT(", "")).Select(x => x.Trim(TrimChars));
                List<TransitionEvent> transitionEvents = new();
                foreach (string evt in events)
                {
                    // EVENT arguments become a dictionary whose key is the text before the first
                    // '=' and whose value is the text after the last '='. A repeated key makes
                    // ToDictionary throw, and the 'event' key must be present.
                    var transitionEventProperties = evt.Split(",").Select(x => (x.Split("=").First().Trim(TrimChars), x.Split("=").Last().Trim(TrimChars))).ToDictionary(x => x.Item1, x => x.Item2);
                    // A new MetadataService supplies the known event types for each event. An
                    // event whose name matches none of them is dropped.
                    var type = new Welrodex.App.Model.Services.MetadataService().GetEventTypes().FirstOrDefault(x => x.Event == transitionEventProperties["event"]);
                    if (type != null)
                    {
                        //Note: SetValues may set properties on workflow, so this must happen before assigning transition to workflow
                        type.SetValues(workflow, transitionEventProperties);
                        transitionEvents.Add(type);
                    }
                }

                //RPC maps
                List<TransitionMap> transitionMaps = new();
                foreach (string rpc in rpcs)
                {
                    string[] routeParts = rpc.Split(".");
                    string? rpcCondition = null;
                    // In the 'Condition=...,Route=...' form Serialize writes, the route and the
                    // decoded condition come from the regex groups. Otherwise the whole text is
                    // taken as the route.
                    if (_rpcRegex.IsMatch(rpc))
                    {
                        var match = _rpcRegex.Match(rpc);
                        routeParts = match.Groups["Route"].Value.Split(".");
                        rpcCondition = Decode(match.Groups["Condition"].Value);
                    }
                    // A route needs at least chain, kind, address, project, transition and
                    // call(...) segments; shorter routes are skipped.
                    if (routeParts.Length >= 6)
                    {
                        // The last segment is 'call(a = b, ...)'. Substring(5) removes 'call(',
                        // and each pair maps an external parameter name to a local property found
                        // by FindWorkflowRoute. A new property with that property's type is built
                        // under the external name.
                        List<ParameterMap> parameterMaps = routeParts[^1].Substring(5).Trim(TrimChars).Split(",", StringSplitOptions.RemoveEmptyEntries)
                        .Select(x => (x.Split("=")[0], x.Split("=")[1]))
                        .Select(x => (x.Item1.Trim(TrimChars), x.Item2.Trim(TrimChars)))
                        .Select(data => (data.Item1, FindWorkflowRoute(data.Item2)))
                        .Select(data => (PropertyTypeExtensions.ToProperty(data.Item2.Type, data.Item1, workflow.Currency, features), data.Item2))
                        .Select(data => new ParameterMap{ExternalParameter = data.Item1, Property = data.Item2}).ToList();

                        // Segments are read from the end so the address may contain dots of its
                        // own. Example: 'A.B.x.y.proj.pay.call(to = payee)' gives chain 'A', kind
                        // 'B', address 'x.y', project 'proj' and transition 'pay'.
                        var externalTransition = new Transition() { Name = routeParts[^2], Properties = parameterMaps.Select(x => x.ExternalParameter).ToList() };
                        // Chain and kind must be exact enum member names, because this Enum.Parse
                        // is case-sensitive and throws otherwise. An empty decoded condition
                        // leaves Condition null; otherwise the condition is wrapped with a
                        // BooleanProperty named '-'.
                        TransitionMap transitionMap = new TransitionMap{
                            ExternalTransition =externalTransition, 
                            ExternalWorkflow = new Workflow{ProjectName = routeParts[^3], Transitions = new List<Transition>(){externalTransition }},
                            SelectedChain= Enum.Parse<Blockchain>(routeParts[0]),
                            SelectedBlockchainKind= Enum.Parse<BlockchainKind>(routeParts[1]),
                            Address = string.Join('.', routeParts[2..^3]),
                            Parameters = parameterMaps,
                            Condition = string.IsNullOrWhiteSpace(rpcCondition) ? null : new PropertyCalculation{Property = new BooleanProperty{Name="-"}, Condition = rpcCondition}
                        };
                        transitionMaps.Add(transitionMap);
                    }
                }

                List<Payment> transitionPayments = new();
                if (payments.Any())
                {
                    foreach (var payment in payments)
                    {
                        // PAY arguments are positional: receiving address, amount, funds origin,
                        // paying address. Addresses are looked up in the
                        // WithWorkflowAndOwnerAddress results and amounts among money properties.
                        // A missing name gives null, while two properties with the same name make
                        // SingleOrDefault throw.
                        var paymentAddress = workflow.Properties.OfType<AddressProperty>().WithWorkflowAndOwnerAddress().SingleOrDefault(p => p.Name == payment.FirstOrDefault());
                        var paymentAmount = workflow.Properties.OfType<MoneyProperty>().SingleOrDefault(p => p.Name == payment.Skip(1).FirstOrDefault());
                        var paymentFrom = workflow.Properties.OfType<AddressProperty>().WithWorkflowAndOwnerAddress().SingleOrDefault(p => p.Name == payment.Skip(3).FirstOrDefault());
                        var transitionPayment = new Payment
                        {
                            AddressProperty = paymentAddress, 
                            ValueProperty = paymentAmount,
                            FromAddressProperty = paymentFrom
                        };
                        // The funds origin is parsed case-insensitively, matching the lower-case
                        // text Serialize writes. With only two arguments it keeps its default.
                        if (payment.Length > 2)
                        {
                            transitionPayment.FundsOrigin = Enum.Parse<PaymentFundsOrigin>(payment.Skip(2).First(), true);
                        }

                        transitionPayments.Add(transitionPayment);
                    }
                }

                // Transitions stay open unless a recognised ASSERT_ACCESS type is given; an
                // unrecognised type also leaves them open.
                AccessRight transitionAccessRight = new OpenAccessRight();
                if (!string.IsNullOrWhiteSpace(accessProperty))
                {
                    // The value is 'type=argument', such as 'restricted=payee' or
                    // 'onlyowner=true'. The argument is ignored for onlyowner and internal.
                    string type = accessProperty.Split("=")[0].Trim(TrimChars);
                    string property = accessProperty.Split("=")[1].Trim(TrimChars);
                    if (type.ToLower() == "onlyowner")
                    {
                        transitionAccessRight = new OwnerAccessRight();
                    }
                    else if (type.ToLower() == "internal")
                    {
                        transitionAccessRight = new InternalAccessRight();
                    }
                    else if (type.ToLower() == "restricted")
                    {
                        transitionAccessRight = new RestrictedAccessRight{ Address = workflow.Properties.OfType<AddressProperty>().SingleOrDefault(p => p.Name == property)};
                    }
                    else if (type.ToLower() == "flow")
                    {
                        transitionAccessRight = new WorkflowAccessRight {FlowUrl = property};
                    }
                    else if (type.ToLower() == "multiple")
                    {
                        // For 'multiple', the argument is a comma list of names matched against
                        // the WithOwnerAddress results; names that match nothing are dropped.
                        List<string> multipleProperties = property.Split(",").Select(x => x.Trim(TrimChars)).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
                        transitionAccessRight = new MultipleAddressAccessRight {Addresses = workflow.Properties.OfType<AddressProperty>().WithOwnerAddress().Where(p => multipleProperties.Contains(p.Name)).Distinct().ToList()};
                    }
                }

                // The target state name must match exactly one state, or Single throws.
                ITarget toState = workflow.States.Single(x => x.Name == to);
                if (condition != null)
                {
                    // A CONDITION turns the target into a ConditionalState. The named target
                    // becomes TrueState, and condition[2] must match exactly one state to become
                    // FalseState.
                    toState = new ConditionalState { 
                        TrueState = toState as State, 
                        FalseState = workflow.States.Single(x => x.Name == condition[2]),
                        Condition = Decode(condition[1]),
                        Name= condition[0]
                    };
                }

                // An unknown source state leaves FromState null rather than throwing.
                Transition result = new Transition { FromState = workflow.States.SingleOrDefault(x => x.Name == from), ToState = toState, Name = tranName };
                // Transition property names that match no workflow property are dropped.
                result.Properties = transitionPropertyNames.Select(p => workflow.Properties.SingleOrDefault(wp => wp.Name == p)).Where(x => x != null).ToList()!;
                result.Payment = transitionPayments;
                result.AccessRight = transitionAccessRight;
                result.Calculations = calculations;
                result.Rpc = transitionMaps;
                result.Validations = validations;
                result.Events = transitionEvents;
                // Reverses the Uri.EscapeDataString that Serialize applies to the description.
                result.Description = HttpUtility.UrlDecode(description);

                return result;

                // Keeps each instruction of the form PREDICATE( name = expr ), matched
                // case-insensitively. It splits at the first '=' through SplitInTwo and decodes
                // the expression. Example: 'CALCULATED(total = price [plus] fee)' gives name
                // 'total' and condition 'price + fee'. Instructions without '=' are skipped.
                IList<PropertyCalculation> ParseCalc(string predicate, Func<string, Property?> finder)
                {
                    Regex predicateRegex = new Regex(predicate + "\\s*\\(\\s*(.*)\\s*\\)\\s*$", RegexOptions.IgnoreCase);
                    return instructions
                        .Where(i => predicateRegex.IsMatch(i))
                        .Select(x => predicateRegex.Match(x).Groups[1].Value)
                        .Select(x => x.Trim())
                        .Where(x => !string.IsNullOrWhiteSpace(x) && x.Contains("="))
                        .Select(x => (split: x.IndexOf("="), x: x))
                        .Select(SplitInTwo)
                        .Select(data => new PropertyCalculation { Condition = data.Item2, Property = finder(data.Item1) })
                        .ToList();
                }
            }).ToList();

            workflow.Transitions = transitionResults;

            (string, string) SplitInTwo((int split, string x) x) => (x.x[..x.split].Trim(TrimChars), Decode(x.x[(x.split + 1)..].Trim()));

            // RPC parameter targets are searched in the WithCallerAddress results, taking the
            // first match by name.
            Property? FindWorkflowRoute(string name)
            {
                return workflow.Properties.WithCallerAddress().FirstOrDefault(x => x.Name == name);
            }

            return workflow;
        }
        
        /// <summary>
        /// Writes the layout Deserialize reads: header, optional Currency, optional Dependencies,
        /// properties, states, then one section per transition.
        /// </summary>
        public string Serialize(Workflow workflow)
        {
            StringBuilder sb = new StringBuilder();
            // Colons are removed from the header values because Deserialize splits the header on
            // ':'. A null symbol becomes an empty field.
            sb.Append($"{workflow.ProjectName?.Replace(":", "")} : {workflow.ObjectName?.Replace(":", "")} : {workflow.Symbol?.Replace(":", "")} : {string.Join(",", workflow.Interfaces)}");
            sb.Append(";");
            sb.Append(NewLine);
            // Currency is written only when both address and symbol are non-blank, always with
            // four items, so the decimals are read back.
            if (!string.IsNullOrWhiteSpace(workflow.Currency?.Address))
            {
                if (!string.IsNullOrWhiteSpace(workflow.Currency?.Symbol))
                {
                    sb.Append($"Currency: {workflow.Currency.Name},{workflow.Currency.Symbol},{workflow.Currency.Address},{workflow.Currency.Decimals};");
                    sb.Append(NewLine);
                }
            }

            // Dependencies follows Currency, the only order Deserialize recognises.
            if (workflow.Dependencies.Any())
            {
                string dependencies = string.Join(",", workflow.Dependencies);
                sb.Append($"Dependencies: {dependencies};");
                sb.Append(NewLine);
            }

            foreach (var property in workflow.Properties)
            {
                // Each property starts on a new line because Deserialize splits the property
                // section on NewLine. The trailing '),' is removed again by TrimChars.
                sb.Append(NewLine);
                sb.Append($"{property.Name} : {property.Type.ToString().ToLower()}(");

                if (property is EnumProperty enumProperty)
                {
                    // Written as 'enumvalues=', which Deserialize finds through its 'values='
                    // substring.
                    sb.Append($"enumvalues={string.Join<string>('|', enumProperty.EnumValues)},");
                }
                if (property is StringProperty stringProperty)
                {
                    if (stringProperty.NonNullOrEmpty)
                    {
                        sb.Append("notnull=yes,");
                    }
                }
                
                if (property.Transient)
                {
                    sb.Append("transient=yes,");
                }
                if (property.IsGlobal)
                {
                    sb.Append("shared=yes,");
                }
                if (property.IsIndexed)
                {
                    sb.Append("indexed=yes,");
                }
                if (property.Unique)
                {
                    sb.Append("unique=yes,");
                }

                // Option order inside the parentheses is free, because Deserialize searches the
                // whole option list for each key.
                if (property is NumericProperty numericProperty)
                {
                    if (numericProperty.MinValue.HasValue)
                    {
                        sb.Append($"min={numericProperty.MinValue},");
                    }
                }
                if (property is MoneyProperty moneyProperty)
                {
                    if (moneyProperty.TokenAddress != null)
                    {
                        sb.Append($"token={moneyProperty.TokenAddress.Name},");
                    }
                }
                if (property is NumericProperty numericProperty2)
                {
                    if (numericProperty2.MaxValue.HasValue)
                    {
                        sb.Append($"max={numericProperty2.MaxValue},");
                    }
                }
                if (property is ForeignKeyProperty referenceProperty)
                {
                    if(!string.IsNullOrWhiteSpace(referenceProperty.FlowUrl))
                    sb.Append($"fk={referenceProperty.FlowUrl},");
                }
                sb.Append("),");
            }

            // Closes the property section; the state list follows as its own section.
            sb.Append(";");
            sb.Append(NewLine);
            sb.Append(NewLine);
            // States are joined with ',' and a newline, each written as 'id:name:owner' with an
            // empty owner when none is set.
            sb.Append(string.Join("," + NewLine, workflow.States.Select(x => $"{x.Id}:{x.Name}:{x.Owner?.Name}")));
            sb.Append(";");
            sb.Append(NewLine);
            sb.Append(NewLine);

            // Only transitions whose IsValid returns true are written.
            foreach (var transition in workflow.Transitions.Where(t => t.IsValid()))
            {
                var conditionalState = transition.ToState as ConditionalState;
                // For a ConditionalState, only the TrueState name goes in the head; the branch is
                // written as a CONDITION instruction below.
                var to = conditionalState != null ? conditionalState.TrueState.Name : transition.ToState.Name;
                // State names are quoted here, and Deserialize strips the quotes through
                // TrimChars.
                sb.Append($"'{transition.FromState?.Name}' => '{to}' : {transition.Name} (");

                sb.Append(string.Join(',', transition.Properties.Select(p => p.Name)));
                sb.Append(")");
            
                if (transition.Payment.Any())
                {
                    foreach (var transitionPayment in transition.Payment)
                    {
                        // The argument order matches the positions Deserialize reads: address,
                        // amount, funds origin, paying address. The origin is always written, so
                        // it reads back even when it holds the default.
                        sb.Append($" + PAY({transitionPayment.AddressProperty?.Name}, {transitionPayment.ValueProperty?.Name}, {transitionPayment.FundsOrigin.ToString().ToLower()}, {transitionPayment.FromAddressProperty?.Name})");
                    }
                }

                // Open access is what Deserialize assumes without ASSERT_ACCESS, so it is not
                // written.
                if (transition.AccessRight is not OpenAccessRight)
                {
                    sb.Append(" + ASSERT_ACCESS(");
                    switch (transition.AccessRight)
                    {
                        case OwnerAccessRight:
                            sb.Append("onlyowner=true");
                            break;
                        case InternalAccessRight:
                            sb.Append("internal=true");
                            break;
                        case RestrictedAccessRight restrictedAccessRight:
                            sb.Append("restricted=" + restrictedAccessRight.Address?.Name);
                            break;
                        case WorkflowAccessRight flwAccessRight:
                            sb.Append("flow=" + flwAccessRight.FlowUrl);
                            break;
                        case MultipleAddressAccessRight multipleAddressAccessRight: sb.Append("multiple=" + string.Join(",", multipleAddressAccessRight.Addresses.Select(x => x.Name))); break;
                        // Any other AccessRight subtype has no text form here and makes Serialize
                        // throw.
                        default: throw new ArgumentException();
                    }
                    sb.Append(")");
                }

                // CONDITION is written only when the name, condition and false-state name are all
                // non-blank. Otherwise the transition reads back as going straight to TrueState.
                if (conditionalState != null && !string.IsNullOrWhiteSpace(conditionalState.Condition) && !string.IsNullOrWhiteSpace(conditionalState.Name))
                {
                    if (!string.IsNullOrWhiteSpace(conditionalState.FalseState?.Name))
                    {
                        sb.Append(
                            $" + CONDITION({Encode(conditionalState.Name)}, {Encode(conditionalState.Condition)}, {conditionalState.FalseState?.Name})");
                    }
                }

                if (transition.Calculations.Any())
                {
                    // Calculations without a property are skipped, because Deserialize needs a
                    // name before the '='.
                    foreach (var calculation in transition.Calculations.Where(x => x?.Property != null))
                    {
                        // Name and expression are encoded so that '+', ',', ';' and parentheses
                        // inside them do not break the instruction and section splits.
                        sb.Append($"+ CALCULATED({Encode(calculation.Property.Name)} = {Encode(calculation.Condition)})");
                    }
                }

                if (transition.Validations.Any())
                {
                    foreach (var calculation in transition.Validations)
                    {
                        sb.Append($"+ VALIDATION({Encode(calculation.Property.Name)} = {Encode(calculation.Condition)})");
                    }
                }

                //RPC
                if (transition.Rpc.Any())
                {
                    // RPC maps are written only when the external transition, the external
                    // workflow and every parameter pair are present.
                    foreach (var transitionMap in transition.Rpc.Where(x => x?.ExternalTransition != null && x.ExternalWorkflow != null && x.Parameters.All(p=>p.Property != null && p.ExternalParameter != null)))
                    {
                        // Route segments follow the order Deserialize reads from both ends: chain,
                        // kind, address, project URL, transition, call(...). Condition is written
                        // even when absent, as an empty value that parses back to no condition.
                        var rpc = $"+ RPC(Condition={Encode(transitionMap.Condition?.Condition)},Route={transitionMap.SelectedChain}.{transitionMap.SelectedBlockchainKind}.{transitionMap.Address}.{MemberHelper.GetUrl(transitionMap.ExternalWorkflow.ProjectName)}.{transitionMap.ExternalTransition.Name}.call({string.Join(", ", transitionMap.Parameters.Select(p => p.ExternalParameter.Name + " = " + p.Property.Name))}))";
                        sb.Append(rpc);
                    }
                }
            
                //Events
                foreach (var transitionEvent in transition.Events)
                {
                    // Events are written as key=value pairs from GetValues; Deserialize looks the
                    // event type up by the 'event' key.
                    sb.Append($"+ EVENT({string.Join(",", transitionEvent.GetValues().Select(x => x.Key + "=" + x.Value))})");
                }

                //Description
                if (!string.IsNullOrWhiteSpace(transition.Description))
                {
                    // Escaped with Uri.EscapeDataString so that ';', '+' and parentheses in the
                    // text cannot end the section or the instruction.
                    sb.Append($"+ DESCRIPTION({Uri.EscapeDataString(transition.Description.Trim(TrimChars))})");
                }

                sb.Append(";");
                sb.Append(NewLine);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Escapes separator characters: ',' becomes '.', ';' becomes ':', '+' becomes '[plus]',
        /// and '(' and ')' become '{' and '}'. Null gives an empty string.
        /// </summary>
        private string Encode(string? input)
        {
            return input?.Replace(",", ".").Replace(";", ":").Replace("+", "[plus]").Replace("(", "{").Replace(")", "}") ?? "";
        }
        /// <summary>
        /// Restores '[plus]' and the braces, and also accepts '[minus]', '[multiply]' and
        /// '[divide]', which Encode never writes. Commas and semicolons are not restored, so an
        /// encoded 'a,b' reads back as 'a.b'. Example: 'f{x [plus] 1}' decodes to 'f(x + 1)'.
        /// </summary>
        private string Decode(string? input)
        {
            return input?.Replace("[plus]", "+").Replace("[minus]", "-").Replace("[multiply]", "*").Replace("[divide]", "/").Replace("{", "(").Replace("}", ")") ?? "";
        }
        
        /// <summary>
        /// The Condition group is greedy, so it runs up to the last ', Route=' in the text; Encode
        /// has already turned any commas in the condition into dots. Both keys match
        /// case-insensitively.
        /// </summary>
        private static Regex _rpcRegex = new Regex(@"^Condition\s*=\s*(?<Condition>.*)\s*,\s*Route\s*=\s*(?<Route>.*)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
    }
}
