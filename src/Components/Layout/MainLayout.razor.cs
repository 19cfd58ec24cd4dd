/*
 * Renders the shell that every page sits in. The MudBlazor theme, popover, dialog and snackbar
 * providers come first. After them comes a layout with a dense app bar, a side drawer holding a
 * title and NavMenu, and a padded main area for the routed page. The drawer's open state lives in
 * _drawerOpen: the menu button flips it, the drawer can set it, and each render passes its current
 * value back to the drawer.
 */
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Photino.Components.Layout;

public class MainLayout: LayoutComponentBase
{
	/// <summary>
	/// Starts true, so the drawer is open on first render.
	/// </summary>
	private bool _drawerOpen = true;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudThemeProvider>(0);
		// GetTheme builds a new MudTheme on each call, so every render of this layout hands the
		// provider a fresh theme object.
		builder.AddComponentParameter(1, nameof(MudThemeProvider.Theme), AppThemeProvider.GetTheme());
		builder.CloseComponent();
		builder.OpenComponent<MudPopoverProvider>(3);
		builder.CloseComponent();
		builder.OpenComponent<MudDialogProvider>(5);
		builder.CloseComponent();
		builder.OpenComponent<MudSnackbarProvider>(7);
		builder.CloseComponent();

		builder.OpenComponent<MudLayout>(9);
		builder.AddComponentParameter(10, nameof(MudLayout.ChildContent), (RenderFragment)(layout =>
		{
			layout.OpenComponent<MudAppBar>(11);
			layout.AddComponentParameter(12, nameof(MudAppBar.Dense), true);
			layout.AddComponentParameter(13, nameof(MudAppBar.ChildContent), (RenderFragment)(appBar =>
			{
				appBar.OpenComponent<MudIconButton>(14);
				appBar.AddComponentParameter(15, nameof(MudIconButton.Icon), Icons.Material.Filled.Menu);
				appBar.AddComponentParameter(16, nameof(MudIconButton.Color), Color.Inherit);
				appBar.AddComponentParameter(17, nameof(MudIconButton.Edge), Edge.Start);
				// Creating the callback with this as receiver makes the component re-render after
				// DrawerToggle, which pushes the new _drawerOpen value into the drawer below.
				appBar.AddComponentParameter(18, nameof(MudIconButton.OnClick), EventCallback.Factory.Create<MouseEventArgs>(this, DrawerToggle));
				appBar.CloseComponent();
			}));
			layout.CloseComponent();

			layout.OpenComponent<MudDrawer>(20);
			layout.AddComponentParameter(21, nameof(MudDrawer.Open), _drawerOpen);
			// Together with Open this forms a two-way binding: when the drawer changes its own
			// state, the field follows, so the next toggle starts from the real value.
			layout.AddComponentParameter(22, nameof(MudDrawer.OpenChanged), EventCallback.Factory.Create<bool>(this, (bool open) => { _drawerOpen = open; }));
			layout.AddComponentParameter(23, nameof(MudDrawer.ChildContent), (RenderFragment)(drawer =>
			{
				drawer.OpenComponent<MudDrawerHeader>(24);
				drawer.AddComponentParameter(25, nameof(MudDrawerHeader.ChildContent), (RenderFragment)(header =>
				{
					header.OpenComponent<MudStack>(26);
					header.AddComponentParameter(27, nameof(MudStack.Row), false);
					header.AddComponentParameter(28, nameof(MudStack.Justify), (Justify?)Justify.Center);
					header.AddComponentParameter(29, nameof(MudStack.ChildContent), (RenderFragment)(stack =>
					{
						stack.OpenComponent<MudText>(30);
						// The h5 style picks up the 1.4rem, weight 500 heading set in
						// AppThemeProvider.
						stack.AddComponentParameter(31, nameof(MudText.Typo), Typo.h5);
						stack.AddComponentParameter(32, nameof(MudText.ChildContent), (RenderFragment)(text => text.AddContent(33, "Email Greetings")));
						stack.CloseComponent();
					}));
					header.CloseComponent();
				}));
				drawer.CloseComponent();
				drawer.OpenComponent<NavMenu>(35);
				drawer.CloseComponent();
			}));
			layout.CloseComponent();

			layout.OpenComponent<MudMainContent>(37);
			layout.AddComponentParameter(38, nameof(MudMainContent.ChildContent), (RenderFragment)(main =>
			{
				main.OpenComponent<MudContainer>(39);
				main.AddComponentParameter(40, nameof(MudContainer.Class), "px-8 py-6");
				// Body is the page content handed to this layout by RouteView or LayoutView.
				main.AddComponentParameter(41, nameof(MudContainer.ChildContent), (RenderFragment)(container => container.AddContent(42, Body)));
				main.CloseComponent();
			}));
			layout.CloseComponent();
		}));
		builder.CloseComponent();
	}

	private void DrawerToggle()
	{
		_drawerOpen = !_drawerOpen;
	}
}
