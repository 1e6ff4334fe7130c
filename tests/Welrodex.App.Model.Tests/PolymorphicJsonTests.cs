/*
 * Round-trips the account, page, layout, widget, task and property hierarchies through
 * System.Text.Json after ConfigureWelrodexInheritance. That configuration writes a "_t"
 * discriminator naming the concrete type and uses it when reading. The first test builds a nested
 * group, serializes it through its base type and reads it back as the base type, then checks every
 * level for the same concrete type and values. The second test reads through a different base type
 * and from a hand-written payload.
 */
using System.Text.Json;
using Welrodex.App.Model;
using Welrodex.App.Model.Helpers;
using Welrodex.Model;

namespace Welrodex.App.Model.Tests;

/// <summary>
/// Tests for polymorphic JSON.
/// </summary>
public class PolymorphicJsonTests
{
    [Fact]
    public void ConfigureWelrodexInheritance_SavesAndLoadsConcreteTypesByDiscriminator()
    {
        var options = new JsonSerializerOptions().ConfigureWelrodexInheritance();
        var load = new WidgetLoadButton { Title = "Open" };
        load.GroupTransition.Tasks.Add(new OpenPageTask { Title = "Detail", Expression = "x" });
        load.GroupTransition.Tasks.Add(new WebHookTask { Url = "https://hook.example" });
        load.GroupTransition.StaticProperties.Add(new AddressProperty { Name = "Buyer", Value = "0xabc" });
        // A new HeaderTwoPanePage already has children, and the first can be cast to
        // RepeaterLayoutItemBase. The widget is added to that first child.
        var page = new HeaderTwoPanePage { Title = "Shop" };
        ((RepeaterLayoutItemBase)page.Children[0]).Children.Add(new WidgetLayoutItem
        {
            WorkflowUrl = "shop",
            Widget = new WidgetRegistration { Name = "Cakes", Buttons = { load, new WidgetAutoButton { Title = "Auto" } } }
        });
        // Declaring the variable as AccountMetadata makes Serialize work from the base type, so
        // the concrete type must travel in the discriminator.
        AccountMetadata group = new WorkflowGroupMetadata { Id = "g1", Name = "Cake Shop", Pages = { page } };

        var json = JsonSerializer.Serialize(group, options);
        var read = Assert.IsType<WorkflowGroupMetadata>(JsonSerializer.Deserialize<AccountMetadata>(json, options));

        // The discriminator is written as the very first property of the object.
        Assert.StartsWith("{\"_t\":\"WorkflowGroupMetadata\"", json);
        Assert.Contains("\"_t\":\"HeaderTwoPanePage\"", json);
        Assert.Equal(("g1", "Cake Shop"), (read.Id, read.Name));
        var readPage = Assert.IsType<HeaderTwoPanePage>(Assert.Single(read.Pages));
        Assert.Equal("Shop", readPage.Title);
        // After the round trip, the first child reads back as WidgetRepeaterLayoutItem and the
        // second as RepeaterLayoutItem.
        var header = Assert.IsType<WidgetRepeaterLayoutItem>(readPage.Children[0]);
        Assert.IsType<RepeaterLayoutItem>(readPage.Children[1]);
        var widget = Assert.IsType<WidgetLayoutItem>(Assert.Single(header.Children));
        Assert.Equal(("shop", "Cakes"), (widget.WorkflowUrl, widget.Widget.Name));
        var readLoad = Assert.IsType<WidgetLoadButton>(widget.Widget.Buttons[0]);
        Assert.Equal("Auto", Assert.IsType<WidgetAutoButton>(widget.Widget.Buttons[1]).Title);
        Assert.Equal(("Detail", "x"), (Assert.IsType<OpenPageTask>(readLoad.GroupTransition.Tasks[0]).Title, ((OpenPageTask)readLoad.GroupTransition.Tasks[0]).Expression));
        Assert.Equal("https://hook.example", Assert.IsType<WebHookTask>(readLoad.GroupTransition.Tasks[1]).Url);
        var buyer = Assert.IsType<AddressProperty>(Assert.Single(readLoad.GroupTransition.StaticProperties));
        // The GroupTransition Id read back equals the original's, so the Id is serialized rather
        // than regenerated on load.
        Assert.Equal(("Buyer", "0xabc", load.GroupTransition.Id), (buyer.Name, buyer.Value, readLoad.GroupTransition.Id));
    }

    [Fact]
    public void ConfigureWelrodexInheritance_NamesTypesWithoutADiscriminatorAndReadsOtherResponses()
    {
        var options = new JsonSerializerOptions().ConfigureWelrodexInheritance();

        // The object is written as MetadataBase and read back as ResponseBase, and the
        // discriminator still yields TokenMetadata with its Decimals.
        var json = JsonSerializer.Serialize<MetadataBase>(new TokenMetadata { Id = "t1", Decimals = 6 }, options);
        Assert.StartsWith("{\"_t\":\"TokenMetadata\"", json);
        Assert.Equal(6, Assert.IsType<TokenMetadata>(JsonSerializer.Deserialize<ResponseBase>(json, options)).Decimals);

        // A payload with only "_t" and Name is enough to produce the named Property subclass.
        var property = JsonSerializer.Deserialize<Property>("{\"_t\":\"RestrictedAddressProperty\",\"Name\":\"Seller\"}", options);
        Assert.Equal("Seller", Assert.IsType<RestrictedAddressProperty>(property).Name);
    }
}
