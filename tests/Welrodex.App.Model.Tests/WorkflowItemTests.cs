/*
 * Tests WorkflowItem, a dynamic object that holds a record's raw values under camel-cased property
 * names. It also covers how properties format those values for display and convert typed input.
 * Order is a shared static workflow. SetActiveStatus and SetPropertyValues change its states and
 * property values, and those changes stay in place for any later use of Order.
 */
using System.Numerics;
using Newtonsoft.Json.Linq;
using Welrodex.App.Model;

namespace Welrodex.App.Model.Tests;

/// <summary>
/// Tests for items and display values.
/// </summary>
public class WorkflowItemTests
{
    private static readonly Workflow Order = Specs.Plain("Id : integer(),\nName : string(),\nPrice : money(),\nKind : enum(values=Small|Large),\nNft owner : address(),\nDue : timestamp(),\nStatus : integer(),");

    [Fact]
    public void WorkflowItem_ReadsDynamicMembersForDisplayAndSetsTheActiveStatus()
    {
        // Members are set through dynamic binding using camel-cased names, so the "Nft owner"
        // property is reached as nftOwner.
        dynamic item = new WorkflowItem(Order);
        item.id = "7";
        item.status = "2";
        item.price = "1500000000000000000";
        item.kind = "1";
        item.nftOwner = "0x0f0f0f0f0f0f0f";

        WorkflowItem workflowItem = item;
        // Status "2" maps to state Closed, and 1.5e18 at 18 decimals shows as "1.5". Kind "1"
        // picks the second enum value, and the address keeps its first six and last four
        // characters.
        Assert.Equal("Closed", workflowItem.GetString("status"));
        Assert.Equal("1.5", workflowItem.GetString("price"));
        Assert.Equal("Large", workflowItem.GetString("kind"));
        Assert.Equal("0x0f0f...0f0f", workflowItem.GetString("nftOwner"));
        // The display name joins the object name and the id.
        Assert.Equal("Order 7", workflowItem.GetName());
        Assert.Equal(new BigInteger(7), workflowItem.GetId());
        Assert.Contains("nftOwner", workflowItem.GetDynamicMemberNames());
        // A status that is not a number is shown as given.
        item.status = "late";
        Assert.Equal("late", workflowItem.GetString("status"));
        item.status = "2";

        // This returns status 2 and marks the second state active and the first inactive. An item
        // without a status returns null.
        Assert.Equal(2, Order.SetActiveStatus(workflowItem));
        Assert.True(Order.States[1].IsActive());
        Assert.False(Order.States[0].IsActive());
        Assert.Null(Order.SetActiveStatus(new WorkflowItem(Order)));

        // The raw strings are copied into the matching properties of Order, unchanged.
        Order.SetPropertyValues(workflowItem);
        Assert.Equal(("1500000000000000000", "1"), (Order.FindProperty("Price")!.Value, Order.FindProperty("Kind")!.Value));
    }

    [Fact]
    public void Format_ShowsTimestampsEnumsStatusesAndShortAddresses()
    {
        // The expected text is built in local time, so it follows the time zone of the machine
        // running the test.
        var due = DateTimeOffset.FromUnixTimeSeconds(1_700_000_000).ToLocalTime().ToString("yyyy-MM-ddTHH:mm:ss");

        Assert.Equal(due, Order.FindProperty("Due").Format(Order, 1_700_000_000));
        // An enum index out of range and an unknown status number pass through as text. An address
        // too short to shorten stays whole, and Format on a null property returns the input.
        Assert.Equal("5", Order.FindProperty("Kind").Format(Order, "5"));
        Assert.Equal("9", Order.FindProperty("Status").Format(Order, "9"));
        Assert.Equal("Open", Order.FindProperty("Status").Format(Order, 1));
        Assert.Equal("late", Order.FindProperty("Status").Format(Order, "late"));
        Assert.Null(Order.FindProperty("Status").Format(Order, null));
        Assert.Null(Order.FindProperty("Due").Format(Order, null));
        Assert.Equal("0x12", Order.FindProperty("Nft owner").Format(Order, "0x12"));
        Assert.Equal(42, ((Property?)null).Format(Order, 42));
    }

    [Fact]
    public void TypedValues_ConvertPerPropertyType()
    {
        var timestamp = new TimestampProperty();
        // Date text is read as local time and stored as Unix seconds. Numeric text is taken as
        // seconds directly.
        timestamp.SetTypedValue("2024-01-02T03:04");
        Assert.Equal(new DateTimeOffset(new DateTime(2024, 1, 2, 3, 4, 0)).ToUnixTimeSeconds(), timestamp.GetSeconds());
        timestamp.SetTypedValue("1700000000");
        Assert.Equal(1_700_000_000m, timestamp.GetTypedValue());

        var integer = new IntegerProperty();
        integer.SetTypedValue(12);
        Assert.Equal(new BigInteger(12), integer.GetTypedValue());
        // Integer text with a decimal point throws FormatException.
        Assert.Throws<FormatException>(() => integer.SetTypedValue("1.5"));

        var number = new FloatProperty();
        number.SetTypedValue(12);
        Assert.Equal("0", number.GetTypedValue());

        var boolean = new BooleanProperty();
        boolean.SetTypedValue(null!);
        // A null input sets false, while "yes" is rejected with FormatException.
        Assert.Equal(false, boolean.GetTypedValue());
        Assert.Throws<FormatException>(() => boolean.SetTypedValue("yes"));

        var date = new DateProperty();
        date.SetTypedValue("2024-01-02");
        Assert.Equal(new DateTime(2024, 1, 2), ((DateTimeOffset)date.GetTypedValue()).Date);

        var money = new MoneyProperty(null!, Specs.Features);
        money.SetTypedValue(1.5);
        Assert.Equal("0", money.Value);
    }

    [Fact]
    public void StructProperty_TakesMembersFromAJArrayOfTheRightLength()
    {
        var address = new AddressInfoProperty();

        // A four-element array fills the members in order, and an array of another length leaves
        // them as they were.
        address.SetTypedValue(new JArray("Main St", "North", "111", "Sweden"));
        Assert.Equal(new[] { "Main St", "North", "111", "Sweden" }, address.Members.Select(m => m.Value));

        address.SetTypedValue(new JArray("only one"));
        Assert.Equal("Main St", address.Street.Value);
        Assert.Throws<NullReferenceException>(() => address.SetTypedValue("not an array"));
    }
}
