using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace Boolean_Algebra.Shared
{
    /// <summary>
    /// Layout of every page: a bar with links to the simplifier, the K-map simplifier and the
    /// learn pages, then the page itself.
    /// </summary>
    public class MainLayout : LayoutComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "nav");
            builder.AddAttribute(1, "class", "site-nav");
            AddNavLink(builder, 2, "", NavLinkMatch.All, "Boolean Algebra Simplifier");
            AddNavLink(builder, 6, "kmap", NavLinkMatch.All, "K-Map Simplifier");
            AddNavLink(builder, 10, "learn", NavLinkMatch.Prefix, "Learn");
            builder.CloseElement();

            builder.OpenElement(14, "main");
            builder.AddContent(15, Body);
            builder.CloseElement();
        }

        /// <summary>
        /// Uses sequence through sequence + 3.
        /// </summary>
        private static void AddNavLink(RenderTreeBuilder builder, int sequence, string href, NavLinkMatch match, string label)
        {
            builder.OpenComponent<NavLink>(sequence);
            builder.AddAttribute(sequence + 1, "href", href);
            builder.AddAttribute(sequence + 2, "Match", match);
            builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(0, label)));
            builder.CloseComponent();
        }
    }
}
