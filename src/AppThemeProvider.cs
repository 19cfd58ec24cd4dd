using Microsoft.AspNetCore.Components;

using MudBlazor;

namespace Photino;

/// <summary>
/// Centralised theme configuration for the application.
/// </summary>
public static class AppThemeProvider
{
    /// <summary>
    /// Returns the default MudBlazor theme used throughout the application.
    /// </summary>
    public static MudTheme GetTheme() => new()
    {
        Typography =
        {
            H5 =
            {
                FontSize = "1.4rem",
                FontWeight = "500"
            },
            H6 =
            {
                FontSize = "1.1rem"
            }
        }
    };
}
