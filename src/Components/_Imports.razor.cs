using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Photino.Components;

/// <summary>
/// Exists only to back the shared using directives; Execute does nothing.
/// </summary>
public class _Imports
{
	protected void Execute()
	{
	}
}
