/*
 * Sets up routing for the app. The Router scans the program's assembly for routable components and
 * renders a match through RouteView, with MainLayout as the default layout. If nothing matches, it
 * shows a titled not-found message inside the same layout.
 */
using System.Reflection;

using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components;
using Photino.Components.Layout;

namespace Photino.Components;

public class App: ComponentBase
{
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<Router>(0);
		builder.AddComponentParameter(1, nameof(Router.AppAssembly), typeof(Program).Assembly);
		// Found is a fragment factory that returns a fragment for each matched RouteData, so pages
		// that declare no layout of their own get MainLayout.
		builder.AddComponentParameter(2, nameof(Router.Found), (RenderFragment<RouteData>)(routeData => found =>
		{
			found.OpenComponent<RouteView>(3);
			found.AddComponentParameter(4, nameof(RouteView.RouteData), routeData);
			found.AddComponentParameter(5, nameof(RouteView.DefaultLayout), typeof(MainLayout));
			found.CloseComponent();
		}));
		// NotFound is passed by name as a string and renders outside any RouteView, so LayoutView
		// has to apply MainLayout itself.
		builder.AddComponentParameter(6, "NotFound", (RenderFragment)(notFound =>
		{
			notFound.OpenComponent<PageTitle>(7);
			notFound.AddComponentParameter(8, nameof(PageTitle.ChildContent), (RenderFragment)(title => title.AddContent(9, "Not found")));
			notFound.CloseComponent();
			notFound.OpenComponent<LayoutView>(11);
			notFound.AddComponentParameter(12, nameof(LayoutView.Layout), typeof(MainLayout));
			notFound.AddComponentParameter(13, nameof(LayoutView.ChildContent), (RenderFragment)(content =>
				content.AddMarkupContent(14, "<p role=\"alert\">Sorry, there's nothing at this address.</p>")));
			notFound.CloseComponent();
		}));
		builder.CloseComponent();
	}
}
