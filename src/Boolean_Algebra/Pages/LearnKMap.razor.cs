/*
 * Renders a static page explaining Karnaugh maps: what they are, how to read an empty map and a
 * filled one, and how to turn groups into a simplified expression. BuildRenderTree writes the
 * outer div and calls AddTopNav, which uses AddNavLink for the same three-link bar used by the
 * other learning pages. It then adds fixed HTML with images and closes the div, with ad
 * placeholders after it. OnAfterRenderAsync calls a JavaScript function after each render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

namespace Boolean_Algebra.Pages
{
    /// <summary>
    /// The route "/learn/kmap" matches the third nav link's href, so that link is the active one on
    /// this page.
    /// </summary>
    [Route("/learn/kmap")]
    [Layout(typeof(Shared.MainLayout))]
    public class LearnKMap : ComponentBase
    {
        [Inject] private IJSRuntime JsRuntime { get; set; }

        /// <summary>
        /// Sequence numbers run 0 to 3, then 4 to 30 inside AddTopNav, then 31 to 46 here; keeping
        /// them unique and in order lets the renderer diff frames correctly.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "main-web-width main-shadow-box learningpage");
            builder.AddAttribute(2, "style", "margin-bottom:100px;padding-top:0px;");
            builder.AddMarkupContent(3, "\r\n    ");
            // AddTopNav uses numbers 4 through 30, which is why the following markup starts at 31.
            AddTopNav(builder);
            builder.AddMarkupContent(31, "\r\n\r\n\r\n    ");

            builder.AddMarkupContent(32, "<h1 class=\"text-center\" style=\"margin-left:auto;margin-right:auto;clear: both;\">K-Map</h1>\r\n    ");
            builder.AddMarkupContent(33, "<h3>What is a K-Map?</h3>\r\n    ");
            builder.AddMarkupContent(34, "<p>A Karnaugh Map (K-Map) is a graphical tool used in digital logic design and simplification of Boolean functions. It helps minimize the number of logical operations (AND, OR, NOT) required to implement a given Boolean expression, making circuits more efficient.</p>\r\n    ");
            builder.AddMarkupContent(35, "<h4>Key Features of a K-Map:</h4>\r\n    ");
            // This is passed as one raw HTML block, so the whole list is a single markup frame.
            // Editing an item does not change any sequence numbers.
            builder.AddMarkupContent(36, "<ul>\r\n        <li>It visually organizes truth tables of Boolean functions into a grid format.</li>\r\n        <li>Adjacent cells in the grid represent terms that differ by only one variable, allowing easy identification of common factors.</li>\r\n        <li>The aim is to group together adjacent 1s (for SOP minimization) or 0s (for POS minimization) to simplify the Boolean function.</li>\r\n        <li>Groups must be powers of 2 (1, 2, 4), and the larger the group, the more simplified the expression becomes.</li>\r\n    </ul>\r\n\r\n    ");

            builder.AddMarkupContent(37, "<h3>Reading an empty K-Map</h3>\r\n    ");
            // The image paths start with "/img/", so they resolve from the site root no matter
            // which learning route is showing.
            builder.AddMarkupContent(38, "<div class=\"split-grid\" style=\"padding:10px\">\r\n        <div> <img src=\"/img/3kmap2.png\" style=\"width:150px;\" alt=\"3 variable K-Map template plotted\"></div>\r\n\r\n        <div>\r\n            <p>The top left of a K-Map displays the variables used and how they relate to the numbers along the grid. The example has 4 variables which makes it a 4x4 grid (3 would be 2x4, 2 would be 2x2). The numbers are counting in <a href=\"https://en.wikipedia.org/wiki/Gray_code\" target=\"_blank\">Gray Code</a> which is a form of binary which changes only 1 bit at a time when counting.</p> <p>You use the numbers to plot a truth table onto it. Only the truthy outputs of a truth table are plotted onto a K-Map.</p>\r\n\r\n        </div>\r\n\r\n    </div>\r\n    ");

            builder.AddMarkupContent(39, "<h3>Reading a filled K-Map</h3>\r\n    ");
            builder.AddMarkupContent(40, "<div class=\"split-grid3\" style=\"padding:10px\">\r\n        <div> <img src=\"/img/3kmap_solved2.png\" style=\"width:150px;\" alt=\"3 variable K-Map template plotted\"></div>\r\n\r\n        <div>\r\n            <p>On the left is an ungrouped K-Map. On the right is a grouped K-Map with 2 groups. Groups width/height must be powers of 2 (1, 2, 4). Having fewer and larger groups will result in a more simplified expression. A group can wrap around the edges of a K-Map as shown.</p>\r\n\r\n        </div>\r\n        <div> <img src=\"/img/3kmap_solved2_grouped.png\" style=\"width:150px;\" alt=\"3 variable K-Map template plotted grouped\"></div>\r\n\r\n    </div>\r\n\r\n    ");

            builder.AddMarkupContent(41, "<h3>Converting K-Map to Boolean Algebra</h3>\r\n\r\n    ");
            // This text and the next two blocks depend on the grouped image shown above; changing
            // that figure means these steps and the final expression must be changed to match.
            builder.AddMarkupContent(42, "<p>Using the grouped example above, we take the tiles in each group and we line the numbers up vertically. Because we have 2 groups, we will have 2 groups of numbers.</p>\r\n\r\n    <img src=\"/img/kmapnums.png\" alt=\"kmap groups numbered vertically\">\r\n\r\n    ");
            builder.AddMarkupContent(43, "<p>Cross out all the columns where the bits change.</p>\r\n\r\n    <img src=\"/img/kmapnums_crossed.png\" alt=\"kmap groups numbered vertically crossed out\">\r\n\r\n    ");
            builder.AddMarkupContent(44, "<p>Now take the variables that are not crossed out and if the number below it is a 0 then you have to NOT it.</p>\r\n    ");
            // The result is written as LaTeX-style text inside a step-data span; the C#
            // "\\overline" becomes the literal \overline in the page.
            builder.AddMarkupContent(45, "<p>We are now left with <span class=\"step-data\">B\\overline{D}+AB</span> which is the simplified boolean expression.</p>\r\n");
            // Closes the outer div, so the placeholder markup below sits outside the styled
            // content box.
            builder.CloseElement();

            // Static placeholder elements with ids and no content; nothing in this component
            // writes into them.
            builder.AddMarkupContent(46, "\r\n<div id=\"ad-spot\" class=\"main-web-width\"></div>\r\n<div id=\"ad-spot2\"></div>       \r\n<span id=\"nord-ad-spot\"></span>\r\n<br><br><br>");
        }

        /// <summary>
        /// Adds the nav bar div. Each AddNavLink call takes seven sequence numbers: starts 7, 15
        /// and 23 cover 7 to 13, 15 to 21 and 23 to 29, and the whitespace uses 14, 22 and 30.
        /// </summary>
        private static void AddTopNav(RenderTreeBuilder builder)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "topnav");
            builder.AddMarkupContent(6, "\r\n        ");
            AddNavLink(builder, 7, "width:33.33%;border-bottom-left-radius:20px;border-top: 1px solid white;border-left: 1px solid white;", "learn", "Boolean Algebra");
            builder.AddMarkupContent(14, "\r\n        ");
            AddNavLink(builder, 15, "width:33.33%;border-top: 1px solid white;border-left: 1px solid white;", "learn/truth_table", "Truth Table");
            builder.AddMarkupContent(22, "\r\n        ");
            AddNavLink(builder, 23, "width:33.33%;border-bottom-right-radius:20px;border-top: 1px solid white;border-left: 1px solid white;", "learn/kmap", "K-Map");
            builder.AddMarkupContent(30, "\r\n    ");
            builder.CloseElement();
        }

        /// <summary>
        /// Adds one NavLink with attributes and child content numbered sequence to sequence + 6.
        /// The extra attributes are passed on to the rendered anchor.
        /// </summary>
        private static void AddNavLink(RenderTreeBuilder builder, int sequence, string style, string href, string label)
        {
            builder.OpenComponent<NavLink>(sequence);
            builder.AddAttribute(sequence + 1, "class", "nav-link");
            builder.AddAttribute(sequence + 2, "style", style);
            builder.AddAttribute(sequence + 3, "href", href);
            // Exact matching keeps "Boolean Algebra" (href "learn") from also showing as active
            // while this "/learn/kmap" page is open.
            builder.AddAttribute(sequence + 4, "Match", NavLinkMatch.All);
            // The child fragment has its own frame scope; the label string is joined into raw HTML
            // after an icon span.
            builder.AddAttribute(sequence + 5, "ChildContent", (RenderFragment)(childBuilder =>
                childBuilder.AddMarkupContent(sequence + 6, "\r\n            <span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> " + label + "\r\n        ")));
            builder.CloseComponent();
        }

        /// <summary>
        /// Invokes JsFunc.RenderLatex after every render, since firstRun is ignored, and discards
        /// the returned object. An exception from the interop call propagates out of this method.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRun)
        {
            _ = await JsRuntime.InvokeAsync<object>("JsFunc.RenderLatex", Array.Empty<object>());
        }
    }
}
