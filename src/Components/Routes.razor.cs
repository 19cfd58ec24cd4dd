/*
 * Routes matched URLs to pages the same way App does, rendering each through RouteView with
 * MainLayout as the default layout. After each navigation it moves focus to the page. It supplies
 * no NotFound content.
 */
using System.Reflection;

using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components;
using Photino.Components.Layout;

namespace Photino.Components;

public class Routes: ComponentBase
{
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<Router>(0);
		builder.AddComponentParameter(1, nameof(Router.AppAssembly), typeof(Program).Assembly);
		builder.AddComponentParameter(2, nameof(Router.Found), (RenderFragment<RouteData>)(routeData => found =>
		{
			found.OpenComponent<RouteView>(3);
			found.AddComponentParameter(4, nameof(RouteView.RouteData), routeData);
			found.AddComponentParameter(5, nameof(RouteView.DefaultLayout), typeof(MainLayout));
			found.CloseComponent();
			// FocusOnNavigate gets the same RouteData and, once the page has rendered, focuses the
			// first element matching h1.
			found.OpenComponent<FocusOnNavigate>(7);
			found.AddComponentParameter(8, nameof(FocusOnNavigate.RouteData), routeData);
			found.AddComponentParameter(9, nameof(FocusOnNavigate.Selector), "h1");
			found.CloseComponent();
		}));
		builder.CloseComponent();
	}
}
