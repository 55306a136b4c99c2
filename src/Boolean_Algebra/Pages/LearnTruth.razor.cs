/*
 * Renders a static page explaining truth tables. It shows how the true rows of an example table
 * become an unsimplified sum of products, and how the same rows are placed on a three-variable
 * K-map. BuildRenderTree builds the outer div, adds the shared three-link bar through AddTopNav
 * and AddNavLink, and writes the content as fixed HTML blocks. It then closes the div and adds
 * placeholder elements after it. OnAfterRenderAsync calls a JavaScript function after each render.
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
    /// The route "/learn/truth_table" is the same path as the second nav link's href, which makes
    /// that link active here.
    /// </summary>
    [Route("/learn/truth_table")]
    [Layout(typeof(Shared.MainLayout))]
    public class LearnTruth : ComponentBase
    {
        /// <summary>
        /// Injected by Blazor before rendering; used only in OnAfterRenderAsync to call into
        /// JavaScript.
        /// </summary>
        [Inject] private IJSRuntime JsRuntime { get; set; }

        /// <summary>
        /// Frame sequence numbers here are 0 to 3, 31 to 43, and 4 to 30 inside AddTopNav. Each
        /// number must keep a fixed position in the code for diffing to work.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "main-web-width main-shadow-box learningpage");
            builder.AddAttribute(2, "style", "margin-bottom:100px;padding-top:0px;");
            builder.AddMarkupContent(3, "\r\n    ");
            // Occupies sequence numbers 4 to 30, so the content blocks continue from 31.
            AddTopNav(builder);
            builder.AddMarkupContent(31, "\r\n\r\n\r\n    ");

            builder.AddMarkupContent(32, "<h1 class=\"text-center\" style=\"margin-left:auto;margin-right:auto;clear: both;\">Truth Table</h1>\r\n    ");
            builder.AddMarkupContent(33, "<h3>What is a truth table?</h3>\r\n\r\n    ");
            builder.AddMarkupContent(34, "<p>A truth table is a mathematical table used in logic, computer science, and Boolean algebra to represent the truth values of logical expressions based on their inputs. It lists all possible combinations of input values and the resulting output for a given logical operation or expression.</p>\r\n\r\n    ");
            builder.AddMarkupContent(35, "<p>Each row of the table corresponds to a possible combination of truth values for the input variables (usually represented as True (T) or False (F) or 1 and 0). The last column of the table shows the output of the logical operation based on the values of the inputs.</p>\r\n    ");
            builder.AddMarkupContent(36, "<h4>Applications of Truth Tables</h4>\r\n    ");
            builder.AddMarkupContent(37, "<ul>\r\n        <li><strong>Logic gates in electronics:</strong> Truth tables are used to describe the behavior of basic logic gates like AND, OR, NOT, XOR, etc.</li>\r\n        <li><strong>Boolean algebra:</strong> They help evaluate logical expressions.</li>\r\n        <li><strong>Propositional logic:</strong> Truth tables are used to verify the validity of logical arguments by showing all possible truth values of statements.</li>\r\n    </ul>\r\n\r\n    ");

            builder.AddMarkupContent(38, "<h3>Converting Truth Tables into Boolean Expressions</h3>\r\n    ");
            // The example table lists all eight rows for A, B and C, with output T only at 010,
            // 011 and 110. These are exactly the three rows the paragraph turns into the
            // expression \overline{A}B\overline{C}+\overline{A}BC+AB\overline{C}, so editing the
            // table means editing the paragraph too.
            builder.AddMarkupContent(39, "<div class=\"split-grid\" style=\"padding:10px\">\r\n        <div class=\"truthtable\"> <table><tbody><tr><th>A</th><th>B</th><th>C</th><th>Output</th></tr><tr><td>0</td><td>0</td><td>0</td><td class=\"false\">F</td></tr><tr><td>0</td><td>0</td><td>1</td><td class=\"false\">F</td></tr><tr><td>0</td><td>1</td><td>0</td><td class=\"true\">T</td></tr><tr><td>0</td><td>1</td><td>1</td><td class=\"true\">T</td></tr><tr><td>1</td><td>0</td><td>0</td><td class=\"false\">F</td></tr><tr><td>1</td><td>0</td><td>1</td><td class=\"false\">F</td></tr><tr><td>1</td><td>1</td><td>0</td><td class=\"true\">T</td></tr><tr><td>1</td><td>1</td><td>1</td><td class=\"false\">F</td></tr></tbody></table></div>\r\n\r\n        <div>\r\n            <p>To convert a truth table to a boolean algebra expression you first need to find all rows that result in a truth output. The example shows 3 truth values, 010, 011, 110. Convert these numbers to boolean algebra variables by replacing 1's with their respective variable and the 0's with their variable not'ed.</p>\r\n            <p>For example, 010 would translate to <span class=\"step-data\">\\overline{A}B\\overline{C}</span>. Doing this to the others results into <span class=\"step-data\">\\overline{A}B\\overline{C}+\\overline{A}BC+AB\\overline{C}</span>. This equation will result in the same output as the truth table but it is not optimized. You can optimize it by perfoming the required boolean algebra laws on it. </p>\r\n        </div>\r\n    </div>\r\n    ");

            builder.AddMarkupContent(40, "<h3>Converting Truth Tables into K-Maps</h3>\r\n    ");
            // The text refers to the same three true rows, 010, 011 and 110, as the table above,
            // and the image must show a three-variable map to match.
            builder.AddMarkupContent(41, "<div class=\"split-grid\" style=\"padding:10px\">\r\n        <div> <img src=\"/img/3kmap.png\" alt=\"3 variable K-Map template\"></div>\r\n\r\n        <div>\r\n            <p>To convert a truth table to a K-Map you first need to find all rows that result in a truth output. The example shows 3 truth values, 010, 011, 110.</p>\r\n            <p>We have 3 variables in our truth table so we need to use a 3 variable K-Map. The top left of the K-Map displays the variables which relates to each number.</p>\r\n            <p>Using the 3 numbers from the truth table, we need to plot them on the truth table </p>\r\n\r\n        </div>\r\n    </div>\r\n    ");
            // The plotted and grouped images must show those three rows, because the text tells
            // the reader they now have a map ready to simplify.
            builder.AddMarkupContent(42, "<div class=\"split-grid3\" style=\"padding:10px\">\r\n        <div> <img src=\"/img/3kmap_solved.png\" alt=\"3 variable K-Map template plotted\"></div>\r\n\r\n        <div>\r\n            <p>After plotting the 3 truth table values onto the k-map, we need to group them. (view k-map learning resources for more information.) You now have a k-map that can be converted to a simplified boolean expression.</p>\r\n\r\n        </div>\r\n        <div> <img src=\"/img/3kmap_solved_grouped.png\" alt=\"3 variable K-Map template plotted grouped\"></div>\r\n\r\n    </div>\r\n\r\n\r\n");
            // Closes the outer div; everything after this is a top-level sibling, outside the
            // styled box.
            builder.CloseElement();

            // Empty elements with ids, added after the main content on every render.
            builder.AddMarkupContent(43, "\r\n<div id=\"ad-spot\" class=\"main-web-width\"></div>\r\n<div id=\"ad-spot2\"></div>\r\n<span id=\"nord-ad-spot\"></span>\r\n<br><br><br>");
        }

        /// <summary>
        /// Builds the nav bar. Each AddNavLink takes seven consecutive numbers from its start (7,
        /// 15, 23), and the whitespace markup fills 14, 22 and 30 between them.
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
        /// Opens a NavLink and sets its attributes and child content using sequence through
        /// sequence + 6. The class, style and href values are passed through to the rendered
        /// anchor.
        /// </summary>
        private static void AddNavLink(RenderTreeBuilder builder, int sequence, string style, string href, string label)
        {
            builder.OpenComponent<NavLink>(sequence);
            builder.AddAttribute(sequence + 1, "class", "nav-link");
            builder.AddAttribute(sequence + 2, "style", style);
            builder.AddAttribute(sequence + 3, "href", href);
            // Exact URL matching means "learn/truth_table" counts as active only on that path, not
            // on "/learn" or "/learn/kmap".
            builder.AddAttribute(sequence + 4, "Match", NavLinkMatch.All);
            // The label is concatenated into the raw HTML after the icon span; the child
            // fragment's sequence number only needs to be unique within that fragment.
            builder.AddAttribute(sequence + 5, "ChildContent", (RenderFragment)(childBuilder =>
                childBuilder.AddMarkupContent(sequence + 6, "\r\n            <span class=\"oi oi-list-rich\" aria-hidden=\"true\"></span> " + label + "\r\n        ")));
            builder.CloseComponent();
        }

        /// <summary>
        /// Calls JsFunc.RenderLatex with no arguments after every render, because firstRun is not
        /// checked, and discards the result. A failed interop call throws from here.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRun)
        {
            _ = await JsRuntime.InvokeAsync<object>("JsFunc.RenderLatex", Array.Empty<object>());
        }
    }
}
