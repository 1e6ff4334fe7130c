/*
 * Describes pages and the properties a page initializes. A PageProperty names a source type and,
 * for the Welrodex type, the workflow, method and parameters that feed it. Page is the root layout
 * container, and EnsureProperties adds a default property only for kinds not yet present, so a
 * second call adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welrodex.Model.Helpers;
using System.Text.Json.Serialization;
using Welrodex.App.Model.Helpers;

namespace Welrodex.App.Model
{
    public class PagePropertyParameter
    {
        public string Name { get; set; }
        public string PagePropertyName { get; set; }
        public PropertyType Type { get; set; }
    }

    public class PageProperty
    {
        public PageProperty()
        {
            Parameters = new List<PagePropertyParameter>();
        }

        public PagePropertyType Type { get; set; }
        public string Name { get; set; }
        public string WorkflowUrl { get; set; }
        public string OtherPropertyName { get; set; }

        /// <summary>
        /// Only WorkflowUrl is written to JSON, so a loaded property has a URL but no Workflow
        /// until one is assigned; assigning null also clears the URL.
        /// </summary>
        [JsonIgnore]
        public Workflow Workflow
        {
            get => _workflow;
            set
            {
                WorkflowUrl = value?.Url;
                _workflow = value;
            }
        }

        public string Method { get; set; }
        public IList<PagePropertyParameter> Parameters { get; set; }

        [JsonIgnore]
        private Workflow _workflow;

        /// <summary>
        /// Only Welrodex properties are checked; every other type counts as valid whatever its
        /// fields hold.
        /// </summary>
        [JsonIgnore] public bool IsValid =>
            Type != PagePropertyType.Welrodex || (
                !string.IsNullOrWhiteSpace(WorkflowUrl) &&
                !string.IsNullOrWhiteSpace(Name) &&
                !string.IsNullOrWhiteSpace(Method) &&
                Parameters.All(x => !string.IsNullOrWhiteSpace(x.PagePropertyName)));
    }

    /// <summary>
    /// WelrodexContractId is a format string whose {0} takes a workflow URL, so "abc" gives
    /// "abc__contract".
    /// </summary>
    public static class KnownPagePropertyKeys
    {
        public static string WelrodexUserId = "Welrodex user id";
        public static string WelrodexContractId = "{0}__contract";
    }
    
    public abstract class Page : RepeaterLayoutItem
    {
        protected Page()
        {
            PropertyInitialization = new List<PageProperty>();
        }

        public string LayoutType { get; set; }
        public string Title { get; set; }

        /// <summary>
        /// Computed from Title on every read and not written to JSON.
        /// </summary>
        [JsonIgnore] public string Url => MemberHelper.GetUrl(Title);

        public IList<PageProperty> PropertyInitialization { get; set; }

        /// <summary>
        /// Order matters: the island entry is added last and has the Url type, so after one call
        /// the Url check below is already satisfied.
        /// </summary>
        public void EnsureProperties(IEnumerable<Workflow> workflows)
        {
            // The added entry sets only Type and Name, so IsValid reports false for it until
            // WorkflowUrl and Method are filled.
            if (PropertyInitialization.All(x => x.Type != PagePropertyType.Welrodex))
            {
                PropertyInitialization.Add(new PageProperty
                {
                    Type = PagePropertyType.Welrodex,
                    Name = KnownPagePropertyKeys.WelrodexUserId
                });
            }
            
            if (PropertyInitialization.All(x => x.Type != PagePropertyType.Wallet))
            {
                PropertyInitialization.Add(new PageProperty
                {
                    Type = PagePropertyType.Wallet,
                    Name = "account address"
                });
            }

            // Any existing Url entry, including an island entry from an earlier call, skips this
            // block, so workflows passed in later are never added.
            if (PropertyInitialization.All(x => x.Type != PagePropertyType.Url))
            {
                // Each workflow adds three entries keyed by its URL: Url and Session entries named
                // URL plus "__id", and a Welrodex contract entry; two workflows give six.
                PropertyInitialization.AddRange(
                    workflows.SelectMany(wf => 
                        new []
                        {
                            new PageProperty
                            {
                                Type = PagePropertyType.Url,
                                Name = wf.Url + "__id"
                            },
                            new PageProperty()
                            {
                                Type = PagePropertyType.Session,
                                Name = wf.Url + "__id"
                            },
                            new PageProperty()
                            {
                                Type = PagePropertyType.Welrodex,
                                Name = string.Format(KnownPagePropertyKeys.WelrodexContractId, wf.Url)
                            },
                        }));
            }
            
            // Unlike the checks above, this one matches by name rather than by type.
            if (PropertyInitialization.All(x => x.Name != "island"))
            {
                PropertyInitialization.Add(new PageProperty
                {
                    Type = PagePropertyType.Url,
                    Name = "island"
                });
            }
        }
    }
}
