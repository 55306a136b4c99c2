/*
 * Builds the root render tree in code. A Router scans this assembly for routable components. A
 * matched route is rendered by RouteView inside MainLayout, and an unmatched address gets a
 * one-line message wrapped in the same layout through LayoutView.
 */
using Boolean_Algebra.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;

namespace Boolean_Algebra
{
    /// <summary>
    /// Root component: routes to the pages of this assembly, with MainLayout as the default
    /// layout.
    /// </summary>
    public class App : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are constants tied to each call site. The renderer diffs frames by
            // them, so each must stay fixed and distinct within its builder.
            builder.OpenComponent<Router>(0);
            builder.AddAttribute(1, "AppAssembly", typeof(App).Assembly);
            builder.AddAttribute(2, "Found", (RenderFragment<RouteData>)(routeData => foundBuilder =>
            {
                foundBuilder.OpenComponent<RouteView>(3);
                foundBuilder.AddAttribute(4, "RouteData", routeData);
                foundBuilder.AddAttribute(5, "DefaultLayout", typeof(MainLayout));
                foundBuilder.CloseComponent();
            }));
            builder.AddAttribute(6, "NotFound", (RenderFragment)(notFoundBuilder =>
            {
                notFoundBuilder.OpenComponent<LayoutView>(7);
                notFoundBuilder.AddAttribute(8, "Layout", typeof(MainLayout));
                notFoundBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(contentBuilder =>
                    contentBuilder.AddMarkupContent(10, "<p class=\"main-web-width\">Sorry, there's nothing at this address.</p>")));
                notFoundBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
