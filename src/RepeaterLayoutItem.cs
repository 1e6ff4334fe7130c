/*
 * Container nodes of the layout tree. GetWidgets walks Children depth-first and yields each widget
 * item it meets, so a page can list all its widgets whatever the nesting. The widget repeater
 * variant fixes its direction to Row.
 */
using System.Collections.Generic;
using Dahomey.Json.Attributes;

namespace Welrodex.App.Model
{
    public abstract class RepeaterLayoutItemBase : LayoutItem
    {
        public RepeaterLayoutItemBase()
        {
            Children = new List<LayoutItem>();
        }

        public IList<LayoutItem> Children { get; set; }
        public virtual LayoutItemDirection Direction { get; set; }
        
        /// <summary>
        /// Lazy: nothing is walked until enumerated, and nested containers are expanded in place,
        /// so widgets inside an earlier child come before later siblings.
        /// </summary>
        public IEnumerable<WidgetLayoutItem> GetWidgets()
        {
            foreach (var child in Children)
            {
                if(child is WidgetLayoutItem w) yield return w;
                if(child is RepeaterLayoutItemBase r) 
                {
                    foreach(var ww in r.GetWidgets()) yield return ww;
                }
            }
        }
    }

    [JsonDiscriminator("RepeaterLayoutItem")]
    public class RepeaterLayoutItem : RepeaterLayoutItemBase
    {
    }
    
    [JsonDiscriminator("WidgetRepeaterLayoutItem")]
    public class WidgetRepeaterLayoutItem : RepeaterLayoutItemBase
    {
        public override LayoutItemDirection Direction
        {
            get => LayoutItemDirection.Row;
            // Assigning Row stores nothing; any other value throws.
            set
            {
                if (value != LayoutItemDirection.Row)
                {
                    throw new System.Exception("Only Row supported for widget repeater");
                }
            }
        }
    }
}
