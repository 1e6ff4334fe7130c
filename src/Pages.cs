/*
 * Concrete page layouts, each building a fixed tree of layout children in its constructor. Widget
 * repeaters hold the widgets, and a RepeaterLayoutItem set to Column holds two widget repeaters
 * for the two panes. Children order is the layout order: header first, footer last.
 */
using Dahomey.Json.Attributes;
using System.Collections.Generic;

namespace Welrodex.App.Model
{
    [JsonDiscriminator("OneColumnPage")]
    public class OneColumnPage : Page
    {
        /// <summary>
        /// A single widget repeater is the only child.
        /// </summary>
        public OneColumnPage()
        {
            Children.Add(new WidgetRepeaterLayoutItem());
        }
    }

    [JsonDiscriminator("HeaderTwoPanePage")]
    public class HeaderTwoPanePage : Page
    {
        public HeaderTwoPanePage()
        {
            Children.Add(new WidgetRepeaterLayoutItem());
            // The two-pane column is added after the header repeater, so it is the second child.
            Children.Add(new RepeaterLayoutItem {Direction = LayoutItemDirection.Column, Children = new List<LayoutItem>
            {
                new WidgetRepeaterLayoutItem(),
                new WidgetRepeaterLayoutItem()
            }}); 
        }
    }

    [JsonDiscriminator("TwoPaneFooterPage")]
    public class TwoPaneFooterPage : Page
    {
        public TwoPaneFooterPage()
        {
            // Panes come first and the footer repeater second, the reverse of HeaderTwoPanePage.
            Children.Add(new RepeaterLayoutItem {Direction = LayoutItemDirection.Column, Children = new List<LayoutItem>
            {
                new WidgetRepeaterLayoutItem(),
                new WidgetRepeaterLayoutItem()
            }}); 
            Children.Add(new WidgetRepeaterLayoutItem());
        }
    }

    [JsonDiscriminator("HeaderAndFooterTwoPane")]
    public class HeaderAndFooterTwoPane : Page
    {
        /// <summary>
        /// Three children in order: header repeater, two-pane column, footer repeater.
        /// </summary>
        public HeaderAndFooterTwoPane()
        {
            //Header
            Children.Add(new WidgetRepeaterLayoutItem());
            Children.Add(new RepeaterLayoutItem {Direction = LayoutItemDirection.Column, Children = new List<LayoutItem>
            {
                new WidgetRepeaterLayoutItem(),
                new WidgetRepeaterLayoutItem()
            }}); 
            Children.Add(new WidgetRepeaterLayoutItem());
        }
        
        
    }
}
