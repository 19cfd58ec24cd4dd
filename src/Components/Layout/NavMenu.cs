/*
 * Draws the drawer's navigation by hand-writing render tree frames instead of markup. A MudNavMenu
 * holds a Contacts link, then a collapsible Settings group with the four lookup-list links, then
 * the Image Library, Reset Database and Help links. Every link is emitted through AddLink, so all
 * links share one frame layout and the menu's own sequence numbers stay few.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Photino.Components.Layout;

/// <summary>
/// The drawer's menu: a link to each page, with the lookup lists under a 'Settings' group.
/// </summary>
public class NavMenu: ComponentBase
{
	/// <summary>
	/// Sequence numbers are fixed literals rather than counters, because Blazor's diff matches
	/// frames between renders by these numbers.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudNavMenu>(0);
		// The menu's content is a lambda fragment that writes into the builder it is given, named
		// menu here, not into the outer builder.
		builder.AddComponentParameter(1, nameof(MudNavMenu.ChildContent), (RenderFragment)(menu =>
		{
			AddLink(menu, "/contact", "Contacts", Icons.Material.Filled.Contacts);
			menu.OpenComponent<MudNavGroup>(2);
			menu.AddComponentParameter(3, nameof(MudNavGroup.Title), "Settings");
			menu.AddComponentParameter(4, nameof(MudNavGroup.Icon), Icons.Material.Filled.Settings);
			// A nested fragment puts the four lookup links inside the group, and the
			// CloseComponent after it must come before the remaining links so that they land
			// outside the group.
			menu.AddComponentParameter(5, nameof(MudNavGroup.ChildContent), (RenderFragment)(group =>
			{
				AddLink(group, "/occasion", "Occasions", Icons.Material.Filled.Event);
				AddLink(group, "/message", "Messages", Icons.Material.Filled.Message);
				AddLink(group, "/signature", "Signatures", Icons.Material.Filled.Draw);
				AddLink(group, "/sender", "Senders", Icons.Material.Filled.Email);
			}));
			menu.CloseComponent();
			AddLink(menu, "/image", "Image Library", Icons.Material.Filled.PhotoLibrary);
			AddLink(menu, "/reset", "Reset Database", Icons.Material.Filled.RestartAlt);
			AddLink(menu, "/help", "Help", Icons.Material.Filled.Help);
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// The region gives each link the same sequence numbers without confusing the diff.
	/// </summary>
	private static void AddLink(RenderTreeBuilder builder, string href, string text, string icon)
	{
		// Each OpenRegion and OpenComponent must be matched by its Close call in reverse order, or
		// every frame after this link would be nested wrongly.
		builder.OpenRegion(6);
		builder.OpenComponent<MudNavLink>(0);
		builder.AddComponentParameter(1, nameof(MudNavLink.Href), href);
		builder.AddComponentParameter(2, nameof(MudNavLink.Icon), icon);
		// The label is added as text content, so it is shown literally and not parsed as markup.
		builder.AddComponentParameter(3, nameof(MudNavLink.ChildContent), (RenderFragment)(link => link.AddContent(4, text)));
		builder.CloseComponent();
		builder.CloseRegion();
	}
}
