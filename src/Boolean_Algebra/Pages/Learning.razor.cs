/*
 * Serves a page at /learning inside MainLayout that shows Boolean algebra laws as fixed HTML, some
 * formulas written in LaTeX notation such as \overline. After each render it calls the browser
 * function JsFunc.RenderLatex through JS interop, once the markup is already in the DOM.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;




namespace Boolean_Algebra.Pages
{
    [Route("/learning")]
    [Layout(typeof(Boolean_Algebra.Shared.MainLayout))]
    public class Learning : ComponentBase
    {
        /// <summary>
        /// Set by the framework's dependency injection before rendering; used only by
        /// OnAfterRenderAsync.
        /// </summary>
        [Inject] private IJSRuntime JsRuntime { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers 0 and 1 stay fixed per call, so the renderer's diff treats both
            // markup blocks as unchanged between renders.
            builder.AddMarkupContent(0, "<h1 class=\"text-center\" style=\"margin-left:auto;margin-right:auto;\">Laws of Boolean Algebra</h1>\r\n\t");
            builder.AddMarkupContent(1, "<div class=\"main-web-width main-shadow-box\">\r\n\t\t<hr class=\"stepsHr\">\r\n\t\t<h3>Idempotent Law</h3>\r\n\t\t<hr class=\"stepsHr\">\r\n\r\n\t\t<p>Idempotent Law states if a variable is repeated within an expression it may be simplified to itself</p>\r\n\t\t<div class=\"step-data\">A+A=A</div>\r\n\t\t<br>\r\n\t\t<div class=\"step-data\">AA=A</div>\r\n\r\n\t\t<hr class=\"stepsHr\">\r\n\t\t<h3>Identity Law</h3>\r\n\t\t<hr class=\"stepsHr\">\r\n\r\n\t\t<p>Identity is an equality that holds true regardless of the values chosen for its variables</p>\r\n\t\t<div class=\"step-data\">A+0=A</div>\r\n\t\t<br>\r\n\t\t<div class=\"step-data\">A1=A</div>\r\n\r\n\t\t<hr class=\"stepsHr\">\r\n\t\t<h3>Annulment Law</h3>\r\n\t\t<hr class=\"stepsHr\">\r\n\r\n\t\t<p>A variable AND'ed with 0 equals 0. A variable OR'ed with 1 equals 1</p>\r\n\t\t<div class=\"step-data\">A0=0</div>\r\n\t\t<br>\r\n\t\t<div class=\"step-data\">A+1=1</div>\r\n\r\n\t\t<hr class=\"stepsHr\">\r\n\t\t<h3>Involution Law</h3>\r\n\t\t<hr class=\"stepsHr\">\r\n\r\n\t\t<p>Involution Law states that if two negitives exist on a variable then they are cancelled out</p>\r\n\t\t<div class=\"step-data\">\\overline{\\overline{A}}=A</div>\r\n\r\n\t\t<hr class=\"stepsHr\">\r\n\t\t<h3>Complement Law</h3>\r\n\t\t<hr class=\"stepsHr\">\r\n\r\n\r\n\t</div>");
        }

        /// <summary>
        /// firstRun is never checked, so the interop call repeats after every render, and its
        /// returned object is discarded.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRun)
        {
            await JsRuntime.InvokeAsync<Object>("JsFunc.RenderLatex");
        }
    }
}
