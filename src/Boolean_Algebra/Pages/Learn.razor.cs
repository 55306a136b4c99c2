/*
 * Renders a static teaching page of Boolean algebra laws, postulates and notation rules as a
 * Blazor component. The render tree is built by hand rather than from Razor markup.
 * BuildRenderTree opens one outer div and calls AddTopNav, which in turn calls AddNavLink three
 * times to add the shared three-link bar. It then appends fixed HTML blocks, closes the div, and
 * adds empty placeholder elements after it. Once the page has rendered, OnAfterRenderAsync calls a
 * JavaScript function through the injected IJSRuntime. The expressions are written as LaTeX-style
 * \overline text.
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
    /// The page is served at "/learn" inside MainLayout; the first nav link's href "learn" points
    /// back to this same route.
    /// </summary>
    [Route("/learn")]
    [Layout(typeof(Shared.MainLayout))]
    public class Learn : ComponentBase
    {
        /// <summary>
        /// Filled in by Blazor's dependency injection before any lifecycle method runs; only
        /// OnAfterRenderAsync uses it.
        /// </summary>
        [Inject] private IJSRuntime JsRuntime { get; set; }

        /// <summary>
        /// Sequence numbers must stay fixed per source position and rise through the method so the
        /// diffing can match frames between renders. Numbers 4 to 30 belong to AddTopNav, so the
        /// markup here resumes at 31 and ends at 62.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Every frame up to the matching CloseElement becomes a child of this div, including
            // the nav bar and all law sections.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "main-web-width main-shadow-box learningpage");
            builder.AddAttribute(2, "style", "margin-bottom:100px;padding-top:0px;");
            builder.AddMarkupContent(3, "\r\n    ");
            // Writes frames with sequence numbers 4 through 30, so the next call must start at 31
            // or later to keep the numbers unique.
            AddTopNav(builder);
            builder.AddMarkupContent(31, "\r\n\r\n    ");

            builder.AddMarkupContent(32, "<h1 class=\"text-center\" style=\"margin-left:auto;margin-right:auto;clear: both;\">Laws of Boolean Algebra</h1>\r\n    ");
            builder.AddMarkupContent(33, "<h3 class=\"law_title\">Annulment Law </h3>\r\n    ");
            // AddMarkupContent inserts the string as raw HTML without escaping, so each identity
            // becomes its own step-data div.
            builder.AddMarkupContent(34, "<div class=\"expression-container\">\r\n        <div><div class=\"step-data\">A0 = 0</div></div>\r\n        <div><div class=\"step-data\">A + 1 = 1</div></div>\r\n    </div>\r\n    ");
            builder.AddMarkupContent(35, "<h3 class=\"law_title\">Identity Law </h3>\r\n    ");
            builder.AddMarkupContent(36, "<div class=\"expression-container\">\r\n        <div><div class=\"step-data\">A + 0 = A   </div></div>\r\n        <div><div class=\"step-data\">A1 = A</div></div>\r\n    </div>\r\n    ");
            builder.AddMarkupContent(37, "<h3 class=\"law_title\">Idempotent Law  </h3>\r\n    ");
            builder.AddMarkupContent(38, "<div class=\"expression-container\">\r\n        <div><div class=\"step-data\">A + A = A</div></div>\r\n        <div><div class=\"step-data\">AA = A </div></div>\r\n    </div>\r\n    ");
            builder.AddMarkupContent(39, "<h3 class=\"law_title\">Complement Law</h3>\r\n    ");
            // In C#, "\\overline" yields the literal text \overline, so the page receives
            // LaTeX-style source such as "A . \overline{A} = 0" rather than a drawn bar.
            builder.AddMarkupContent(40, "<div class=\"expression-container\">\r\n        <div><div class=\"step-data\">A . \\overline{A} = 0</div></div>\r\n        <div><div class=\"step-data\">A + \\overline{A} = 1</div></div>\r\n    </div>\r\n    ");
            builder.AddMarkupContent(41, "<h3 class=\"law_title\">Double Negation Law </h3>\r\n    ");
            builder.AddMarkupContent(42, "<div class=\"expression-container\">\r\n        <div><div class=\"step-data\">\\overline{\\overline{A}} = A</div></div>\r\n    </div>\r\n    ");
            builder.AddMarkupContent(43, "<h3 class=\"law_title\">Distributive Law</h3>\r\n    ");
            builder.AddMarkupContent(44, "<div class=\"expression-container\">\r\n        <div><div class=\"step-data\">A(B + C) = AB + AC</div></div>\r\n        <div><div class=\"step-data\">A + (B.C) = (A + B)(A + C)</div></div>\r\n    </div>\r\n    ");
            builder.AddMarkupContent(45, "<h3 class=\"law_title\">Associative Law</h3>\r\n    ");
            builder.AddMarkupContent(46, "<div class=\"expression-container\">\r\n        <div><div class=\"step-data\">A + (B + C) = (A + B) + C</div></div>\r\n        <div><div class=\"step-data\">A(BC) = (AB)C</div></div>\r\n    </div>\r\n    ");
            builder.AddMarkupContent(47, "<h3 class=\"law_title\">Commutative Law</h3>\r\n    ");
            builder.AddMarkupContent(48, "<div class=\"expression-container\">\r\n        <div><div class=\"step-data\">A + B = B + A</div></div>\r\n        <div><div class=\"step-data\">AB = BA</div></div>\r\n    </div>\r\n    ");
            builder.AddMarkupContent(49, "<h3 class=\"law_title\">Absorption Law</h3>\r\n    ");
            builder.AddMarkupContent(50, "<div class=\"expression-container\">\r\n        <div><div class=\"step-data\">B + (BA) = B</div></div>\r\n        <div><div class=\"step-data\">B(B + A) = B</div></div>\r\n        <div><div class=\"step-data\">A + \\overline{A}B = A + B</div></div>\r\n        <div><div class=\"step-data\">A(\\overline{A} + B) = AB</div></div>\r\n    </div>\r\n\r\n    ");
            builder.AddMarkupContent(51, "<h3 class=\"law_title\">de Morgan’s Theorem  </h3>\r\n    ");
            builder.AddMarkupContent(52, "<div class=\"expression-container\">\r\n        <div><div class=\"step-data\"> \\overline{A+B} = \\overline{A}.\\overline{B}</div></div>\r\n        <div><div class=\"step-data\">\\overline{A.B} = \\overline{A} + \\overline{B}</div></div>\r\n    </div>\r\n\r\n    ");

            builder.AddMarkupContent(53, "<h1 class=\"text-center\" style=\"margin-left:auto;margin-right:auto;clear: both;\">Boolean Postulates</h1>\r\n    ");
            builder.AddMarkupContent(54, "<p>While not Boolean Laws in their own right, these are a set of Mathematical Laws which can be used in the simplification of Boolean Expressions.</p>\r\n    ");
            builder.AddMarkupContent(55, "<div class=\"expression-container\">\r\n        <div><div class=\"step-data\">0 . 0 = 0</div></div>\r\n        <div><div class=\"step-data\">1 . 1 = 1</div></div>\r\n        <div><div class=\"step-data\">1 . 0 = 0</div></div>\r\n        <div><div class=\"step-data\">0 + 0 = 0</div></div>\r\n        <div><div class=\"step-data\">1 + 1 = 1</div></div>\r\n        <div><div class=\"step-data\">1 + 0 = 1</div></div>\r\n        <div><div class=\"step-data\">\\overline{1} = 0 </div></div>\r\n        <div><div class=\"step-data\">\\overline{0} = 1</div></div>\r\n    </div>\r\n\r\n    ");

            builder.AddMarkupContent(56, "<h1 class=\"text-center\" style=\"margin-left:auto;margin-right:auto;clear: both;\">Boolean Algebra Rules</h1>\r\n\r\n    ");
            builder.AddMarkupContent(57, "<p>\r\n        Following are the important rules used in Boolean algebra:\r\n    </p>\r\n\r\n    ");
            builder.AddMarkupContent(58, "<p>Only two values (1 for high and 0 for low) are possible for the variables used in Boolean algebra.</p>\r\n    ");
            // The inline span reuses the step-data class, so the complement example is marked up
            // the same way as the law expressions.
            builder.AddMarkupContent(59, "<p>The symbol ( ‘ or overline) is used for representing the complement variable. So, the complement of C is represented as <span class=\"step-data\">\\overline{C}</span>.</p>\r\n    ");
            builder.AddMarkupContent(60, "<p>The plus (+) operator is used to represent the ORing of the variables.</p>\r\n    ");
            builder.AddMarkupContent(61, "<p>The dot (.) operator is used to represent the ANDing of the variable.</p>\r\n\r\n\r\n\r\n    \r\n");
            // Closes the outer div; the markup that follows is added as a sibling at the
            // component's top level, outside the styled box.
            builder.CloseElement();

            // These elements are empty; the markup gives them ids and classes but no content.
            builder.AddMarkupContent(62, "\r\n    <div id=\"ad-spot\" class=\"main-web-width\"></div>\r\n    <div id=\"ad-spot2\"></div>\r\n    <span id=\"nord-ad-spot\"></span>\r\n    <br><br><br>");
        }

        /// <summary>
        /// Builds the navigation bar div. Sequence numbers 4, 5 and 6 are used here, and each
        /// AddNavLink call takes seven numbers: start 7 covers 7 to 13, 15 covers 15 to 21, and 23
        /// covers 23 to 29. The whitespace markup takes the gaps at 14, 22 and 30.
        /// </summary>
        private static void AddTopNav(RenderTreeBuilder builder)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "topnav");
            builder.AddMarkupContent(6, "\r\n        ");
            // The first and last links carry the left and right rounded corners, and each is a
            // third of the width, so the three together fill the bar.
            AddNavLink(builder, 7, "width:33.33%;border-bottom-left-radius:20px;border-top: 1px solid white;border-left: 1px solid white;", "learn", "Boolean Algebra");
            builder.AddMarkupContent(14, "\r\n        ");
            AddNavLink(builder, 15, "width:33.33%;border-top: 1px solid white;border-left: 1px solid white;", "learn/truth_table", "Truth Table");
            builder.AddMarkupContent(22, "\r\n        ");
            AddNavLink(builder, 23, "width:33.33%;border-bottom-right-radius:20px;border-top: 1px solid white;border-left: 1px solid white;", "learn/kmap", "K-Map");
            builder.AddMarkupContent(30, "\r\n    ");
            builder.CloseElement();
        }

        /// <summary>
        /// Adds one NavLink component using the numbers sequence through sequence + 6. "class",
        /// "style" and "href" are not NavLink parameters; NavLink passes such extra attributes
        /// through to the anchor it renders.
        /// </summary>
        private static void AddNavLink(RenderTreeBuilder builder, int sequence, string style, string href, string label)
        {
            builder.OpenComponent<NavLink>(sequence);
            builder.AddAttribute(sequence + 1, "class", "nav-link");
            builder.AddAttribute(sequence + 2, "style", style);
            builder.AddAttribute(sequence + 3, "href", href);
            // With NavLinkMatch.All the link is shown as active only when the whole current URL
            // matches its href, so "learn" is not active on "/learn/kmap" even though that path
            // begins with it.
            builder.AddAttribute(sequence + 4, "Match", NavLinkMatch.All);
            // The child content is a RenderFragment with its own frame list, so sequence + 6 only
            // needs to be unique within that fragment. The label is concatenated directly into the
            // raw markup string.
            builder.AddAttribute(sequence + 5, "ChildContent", (RenderFragment)(childBuilder =>
                childBuilder.AddMarkupContent(sequence + 6, "\r\n            <span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> " + label + "\r\n        ")));
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs after every render, not only the first, because firstRun is never checked. It calls
        /// JsFunc.RenderLatex with no arguments and discards the result. If that function is
        /// missing or throws, the call fails with a JSException, which surfaces from this override.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRun)
        {
            _ = await JsRuntime.InvokeAsync<object>("JsFunc.RenderLatex", Array.Empty<object>());
        }
    }
}
