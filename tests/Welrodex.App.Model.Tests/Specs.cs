/*
 * Shared fixtures: the Shop spec text, plus helpers that parse spec text with default features the
 * same way callers do.
 */
using Welrodex.App.Model;

namespace Welrodex.App.Model.Tests;

/// <summary>
/// Specs the tests read, as callers do, through WorkflowSerializer.
/// </summary>
public static class Specs
{
    /// <summary>
    /// The layout as parsed is: a header of project, object, symbol and interfaces; optional
    /// Currency and Dependencies lines; comma-separated properties closed by a lone semicolon;
    /// numbered states, where the third field names a property; and transitions with clauses joined
    /// by +. Tests index Transitions and property order by position, so reordering lines breaks
    /// them.
    /// </summary>
    public const string Shop = """
        Shop : Order : ORD : ERC721;
        Currency: Tether,USDT,0xdac17f958d2ee523a2206206994597c13d831ec7,6;
        Dependencies: OpenZeppelinV5;
        Name : string(notnull=yes,unique=yes),
        Kind : enum(values=Small|Large),
        Quantity : integer(min=1,max=10,indexed=yes),
        Price : money(token=Token),
        Fee : money(shared=yes),
        Total : money(),
        Token : address(),
        Buyer : address(),
        Seller : restrictedaddress(),
        Note : string(transient=yes),
        Customer : fk(fk=crm),
        Due : timestamp(),
        Weird : nosuchtype(),
        ;
        1:Open:,
        2:Paid:Buyer,
        3:Cancelled:;
        '' => 'Open' : Create (Name,Kind,Quantity,Price) + VALIDATION(Quantity check = Quantity > 0) + CALCULATED(Total = Price [multiply] Quantity [minus] Fee [divide] 2) + DESCRIPTION(Orders & returns) + EVENT(standard=ARC-1,version=1.0.0,event=issue_invoice,from=Seller,to=Buyer,article=Name);
        'Open' => 'Paid' : Pay () + PAY(Seller, Total, transitioncaller, ) + ASSERT_ACCESS(restricted=Buyer) + CONDITION(Enough, Total > 10, Cancelled);
        'Paid' => 'Paid' : Ship (Note) + RPC(Condition=Total > 1,Route=HardHatLocal.Evm.0xabc.def.crm.Deliver.call(Item = Name, To = caller));
        """;

    /// <summary>
    /// Each read builds fresh metadata with no deploy date, so every parsed workflow gets default
    /// features.
    /// </summary>
    public static WorkflowFeatures Features => new WorkflowMetadata().Features;

    /// <summary>
    /// Plain builds on this by wrapping its three parts with states Open (1) and Closed (2). With
    /// its defaults, the result has one string property and one creating transition.
    /// </summary>
    public static Workflow Read(string spec) => new WorkflowSerializer().Deserialize(spec, Features);

    /// <summary>
    /// A minimal spec with the given header, properties and transitions around two states.
    /// </summary>
    public static Workflow Plain(string properties = "Name : string(),", string transitions = "'' => 'Open' : Create (Name);", string header = "Shop : Order : ORD") =>
        Read($"{header};\n{properties}\n;\n1:Open:,\n2:Closed:;\n{transitions}");
}
