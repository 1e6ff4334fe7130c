/*
 * Supplies the fixed catalogues used to describe and generate workflows: source base URLs for the
 * contract libraries, icons, page layouts, default properties, event types and the contract
 * interfaces that fit a workflow. The interface catalogue depends on the chain and the dependency
 * set. NEAR chains get their own short list. Workflows that depend on "OpenZeppelinV4" get the
 * older bases. All others get the current bases with upgradeable variants. GetApplicableInterfaces
 * combines fixed entries with the GetInterfaces catalogue, filtered by the interface names the
 * workflow selected, and nothing is cached between calls.
 */
using Welrodex.Model;

namespace Welrodex.App.Model.Services;

public class MetadataService
{
    /// <summary>
    /// Each base is a directory prefix ending in a slash, and callers append subfolders such as
    /// "access/" or "token/ERC721/" to it.
    /// </summary>
    public static string OpenZeppelinV4Base = "https://raw.githubusercontent.com/OpenZeppelin/openzeppelin-contracts/v4.9.3/contracts/";
    public static string OpenZeppelinV5Base = "https://raw.githubusercontent.com/OpenZeppelin/openzeppelin-contracts/v5.0.2/contracts/";
    public static string OpenZeppelinUpgradeableBase = "https://raw.githubusercontent.com/OpenZeppelin/openzeppelin-contracts-upgradeable/v5.0.2/contracts/";
    public static string PandoraBase = "https://raw.githubusercontent.com/Pandora-Labs-Org/erc404/main/contracts/";
    /// <summary>
    /// The V1 base serves workflows that depend on "OpenZeppelinV4", while WelrodexBase below is
    /// used on every other non-NEAR path.
    /// </summary>
    public static string WelrodexV1Base = "https://contracts.example/workflow-token/v1.0.0/Contracts/";
    public static string WelrodexBase = "https://contracts.example/workflow-token/v1.2.1/contracts/";

    /// <summary>
    /// Returns whatever the V5 base field holds at call time, so reassigning that field changes the
    /// result.
    /// </summary>
    public static string GetLatestOpenZeppelin()
    {
        return OpenZeppelinV5Base;
    }

    public static string GetLatestOpenZeppelinUpgradeable()
    {
        return OpenZeppelinUpgradeableBase;
    }

    public static string GetLatestWelrodex()
    {
        return WelrodexBase;
    }

    /// <summary>
    /// Builds a new list on each call, so a caller may change the returned list without affecting
    /// later calls; Name is a display label for the uses of each icon key.
    /// </summary>
    public IList<WorkflowIcon> GetIcons()
    {
        return new List<WorkflowIcon>
        {
            new WorkflowIcon { Name = "Packages, Products", Icon = "package" },
            new WorkflowIcon { Name = "Housing, Hospitality", Icon = "housing" },
            new WorkflowIcon { Name = "Parcels, Shipping", Icon = "parcels" },
            new WorkflowIcon { Name = "Documents, Voting", Icon = "documents" },
            new WorkflowIcon { Name = "Drinks, Cups", Icon = "soda" },
            new WorkflowIcon { Name = "Files, Processes", Icon = "folder" },
            new WorkflowIcon { Name = "Food", Icon = "pizza" },
            new WorkflowIcon { Name = "Financials, Dept, Collections, Products", Icon = "wallet" }
        };
    }

    /// <summary>
    /// Lazy iterator: each enumeration creates four new page objects, so pages taken from one pass
    /// are not shared with another.
    /// </summary>
    public IEnumerable<Page> GetDefaultLayouts()
    {
        yield return new OneColumnPage { LayoutType = "layout_1row" };
        yield return new HeaderTwoPanePage { LayoutType = "layout_1row_2col" };
        yield return new TwoPaneFooterPage { LayoutType = "layout_2col_1row" };
        yield return new HeaderAndFooterTwoPane { LayoutType = "layout_1row_2col_1row" };

    }

    /// <summary>
    /// Id and Status are read-only, and the other four default properties are editable.
    /// </summary>
    public IList<PropertyDefinition> GetPropertyDefinitions()
    {
        return new List<PropertyDefinition>
        {
            new PropertyDefinition { Name = "Id", Description = "Object Id, mandatory field.", IsReadOnly = true, Type = PropertyType.Integer },
            new PropertyDefinition { Name = "Status", Description = "Status of the object in the workflow, mandatory field.", IsReadOnly = true, Type = PropertyType.Integer },
            new PropertyDefinition { Name = "Name", Description = "Name of the object, mandatory field.", IsReadOnly = false, Type = PropertyType.String },
            new PropertyDefinition { Name = "Price", Description = "Price of the object that is used in the workflow", IsReadOnly = false, Type = PropertyType.Money },
            new PropertyDefinition { Name = "Description", Description = "Description provides additional context of the object for the workflow user", IsReadOnly = false, Type = PropertyType.String },
            new PropertyDefinition { Name = "Image", Description = "Image can be uploaded to every object included in the workflow by the workflow user", IsReadOnly = false, Type = PropertyType.Image },
        };
    }

    // List of known interfaces from OpenZeppelin as starting point
    public List<(string URL, string URLUpgradeable, string Name, string Caption)> GetApplicableInterfaces(Workflow wf, WorkflowMetadata metadata)
    {
        // Fills the list in three passes: fixed entries for non-NEAR chains, then catalogue
        // entries the workflow selected, then the current WorkflowBase for non-V4, non-NEAR
        // workflows. Example: a non-NEAR chain without the V4 dependency, with Interfaces
        // {"Initializable", "ERC721"} and one RestrictedAddressProperty, gives Initializable,
        // Ownable, AccessControl, ERC721, WorkflowBase.
        var res = new List<(string URL, string URLUpgradeable, string Name, string Caption)> { };

        // NEAR chains skip the fixed entries, so for them the result holds only catalogue entries
        // named in wf.Interfaces.
        if (metadata.SelectedChain != Blockchain.NEAR && metadata.SelectedChain != Blockchain.NEAR_Testnet)
        {
            // A null Dependencies list counts as not depending on "OpenZeppelinV4"; the same test
            // is repeated below to decide whether WorkflowBase is appended last.
            if (wf.Dependencies?.Contains("OpenZeppelinV4") ?? false)
            {
                // On the V4 path WorkflowBase comes first, points at the V1 base and has no
                // upgradeable URL.
                res.Add((URL: WelrodexV1Base,
                    URLUpgradeable: null,
                    Name: "WorkflowBase",
                    Caption: "Welrodex Workflow"));

                res.Add((URL: OpenZeppelinV4Base + "access/",
                    URLUpgradeable: null,
                    Name: "Ownable",
                    Caption: "OpenZeppelin Ownable"));

                // AccessControl is added only when some property of the workflow is a
                // RestrictedAddressProperty.
                if (wf.Properties.Any(p => p is RestrictedAddressProperty))
                {
                    res.Add((URL: OpenZeppelinV4Base + "access/",
                        URLUpgradeable: null,
                        Name: "AccessControl",
                        Caption: "OpenZeppelin AccessControl"));
                }
            }
            else
            {
                // Initializable is added here with only an upgradeable URL, and only when the
                // workflow selected it. The catalogue copy is filtered out below, so it is not
                // listed twice. On the V4 path it is never added.
                if (wf.Interfaces.Contains("Initializable"))
                {
                    res.Add((URL: null,
                        URLUpgradeable: OpenZeppelinUpgradeableBase + "proxy/utils/",
                        Name: "Initializable",
                        Caption: "Initializable/upgradeable (PREVIEW)"));
                }

                // Ownable is always included on this path, with both plain and upgradeable URLs.
                res.Add((URL: OpenZeppelinV5Base + "access/",
                    URLUpgradeable: OpenZeppelinUpgradeableBase + "access/",
                    Name: "Ownable",
                    Caption: "OpenZeppelin Ownable (audited)"));

                if (wf.Properties.Any(p => p is RestrictedAddressProperty))
                {
                    res.Add((URL: OpenZeppelinV5Base + "access/",
                        URLUpgradeable: OpenZeppelinUpgradeableBase + "access/",
                        Name: "AccessControl",
                        Caption: "OpenZeppelin AccessControl (audited)"));
                }
            }
        }

        // Select reorders each catalogue tuple from (Name, Caption, URL, URLUpgradeable) into this
        // list's element order. Distinct drops entries that are equal in all four fields. Only
        // names present in wf.Interfaces are kept.
        res.AddRange(GetInterfaces(metadata.SelectedChain, wf.Dependencies)
                   .Select(x => (URL: x.URL, URLUpgradeable: x.URLUpgradeable, Name: x.Name, Caption: x.Caption))
                   .Distinct()
                   .Where(x => x.Name != "Initializable") // special case for non-upgradeable Initializable
                   .Where(x => wf.Interfaces.Contains(x.Name)).ToList());

        if (metadata.SelectedChain != Blockchain.NEAR && metadata.SelectedChain != Blockchain.NEAR_Testnet)
        {
            // Non-V4, non-NEAR workflows get the current WorkflowBase last, with the same base for
            // plain and upgradeable use.
            if (!(wf.Dependencies?.Contains("OpenZeppelinV4") ?? false))
            {
                res.Add((URL: WelrodexBase,
                 URLUpgradeable: WelrodexBase,
                 Name: "WorkflowBase",
                 Caption: "Welrodex Workflow (audited)"));
            }
        }

        return res;
    }

    /// <summary>
    /// Returns false only for "Initializable" and "Validate"; any other name, null included, counts
    /// as upgradeable.
    /// </summary>
    public static bool IsUpgradeable(string name)
    {
        return name != "Initializable" && name != "Validate";
    }

    /// <summary>
    /// Lazy: yields the single ERC20 entry for non-NEAR chains and nothing for NEAR or
    /// NEAR_Testnet.
    /// </summary>
    public IEnumerable<(string Name, string Caption, string URL)> GetTokenInterfaces(Blockchain chain)
    {
        if (chain != Blockchain.NEAR && chain != Blockchain.NEAR_Testnet)
        {

                yield return ("ERC20", "OpenZeppelin ERC20", OpenZeppelinV4Base + "token/ERC20/");
        }
    }

    /// <summary>
    /// Picks one of three fixed catalogues. NEAR chains are checked first, then dependencies
    /// containing "OpenZeppelinV4", otherwise the default applies. A null dependencies list falls
    /// through to the default. URL is the plain source base and URLUpgradeable the upgradeable one,
    /// with null meaning no such source.
    /// </summary>
    public IEnumerable<(string Name, string Caption, string URL, string URLUpgradeable)> GetInterfaces(Blockchain chain, IList<string>? dependencies)
    {
        if (chain == Blockchain.NEAR || chain == Blockchain.NEAR_Testnet)
        {
            // NEAR entries carry neither a plain nor an upgradeable source URL.
            return new (string Name, string Caption, string URL, string URLUpgradeable)[]
            {
                ("NEP171", $"Nep171 (NFT)", null, null),
                ("JavascriptSDK", $"Near JS SDK (experimental)", null, null),
            };
        }
        else if (dependencies != null && dependencies.Contains("OpenZeppelinV4"))
        {
            return new (string Name, string Caption, string URL, string URLUpgradeable)[]
            {
                ("ERC721", $"OpenZeppelin Erc721", OpenZeppelinV4Base + "token/ERC721/", null),
                ("ERC721Enumerable", $"OpenZeppelin Erc721Enumerable", OpenZeppelinV4Base + "token/ERC721/extensions/", null),
                ("ERC721Pausable", $"OpenZeppelin Erc721Pausable", OpenZeppelinV4Base + "token/ERC721/extensions/", null),
                ("ReentrancyGuard", $"OpenZeppelin ReentrancyGuard ", OpenZeppelinV4Base + "security/", null),
                ("OwnerPausable", "Welrodex OwnerPausable", WelrodexV1Base, null ),
                ("NonTransferrableERC721", "Welrodex Non-transferrable SBT", WelrodexV1Base, null )
            };
        }

        // Most default entries have both a plain and an upgradeable base; Initializable has only
        // the upgradeable one, and the last two have no upgradeable base.
        return new[]
        {
            ("Initializable", $"Initializable/upgradeable (PREVIEW)", null, OpenZeppelinUpgradeableBase + "proxy/utils/"),
            ("ReentrancyGuard", $"OpenZeppelin ReentrancyGuard (audited)", OpenZeppelinV5Base + "utils/", OpenZeppelinUpgradeableBase + "utils/"),
            ("OwnerPausable", "Welrodex OwnerPausable", WelrodexBase, WelrodexBase), 
            ("NonTransferrableERC721", "Welrodex Non-transferrable SBT", WelrodexBase, WelrodexBase),
            ("ERC721", $"OpenZeppelin Erc721 (audited)", OpenZeppelinV5Base + "token/ERC721/", OpenZeppelinUpgradeableBase + "token/ERC721/" ),
            ("ERC721Pausable", $"OpenZeppelin Erc721Pausable (audited)", OpenZeppelinV5Base + "token/ERC721/extensions/", OpenZeppelinUpgradeableBase + "token/ERC721/extensions/"),
            ("ERC721Enumerable", $"OpenZeppelin Erc721Enumerable (audited)", OpenZeppelinV5Base + "token/ERC721/extensions/", OpenZeppelinUpgradeableBase + "token/ERC721/extensions/"),

            ("ERC404", "Pandora Labs ERC404", PandoraBase ?? "", null),
            ("TokenDataURL", "Token Data URL", string.Empty , null)
        };
    }

    /// <summary>
    /// Offers a single invoice-issuing event type, in a list rebuilt on each call.
    /// </summary>
    public IList<TransitionEvent> GetEventTypes()
    {
        return new List<TransitionEvent>()
        {
            new IssueInvoiceTransitionEvent() {Event = "issue_invoice", Standard = "ARC-1", Version="1.0.0"},
        };
    }

    /// <summary>
    /// Lazy: walks every Blockchain value in declaration order. It always skips NEAR and yields
    /// NEAR_Testnet only if the compatibility validator accepts the workflow. Every other chain is
    /// yielded. The validator runs when the sequence is enumerated, not when the method is called.
    /// </summary>
    public IEnumerable<Blockchain> GetSupportedChainsFor(Workflow workflow)
    {
        foreach (var chain in Enum.GetValues<Blockchain>())
        {
            if (chain == Blockchain.NEAR)
            {
                continue;
            }

            var isCompatible = true;

            if (chain == Blockchain.NEAR_Testnet)
            {
                // The validator's out message is discarded, and only its boolean result decides.
                isCompatible = Validators.ChainCompatibilityValidator.IsNearSupported(workflow, out _);
            }

            if (isCompatible)
            {
                yield return chain;
            }
        }
    }
}
