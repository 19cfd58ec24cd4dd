/*
 * Shows a blocking warning dialog through MudBlazor's dialog service and completes only when that
 * dialog closes.
 */
using MudBlazor;
using Photino.Components.Pages;
using Microsoft.Extensions.Logging;

public class WarningService
{
    private readonly IDialogService _dialogService;
    
    public WarningService(IDialogService dialogService)
    {
        _dialogService = dialogService;
    }

    public async Task ShowWarningAsync(string title, string content)
    {
        // Keys must match the parameter names on WarningDialog.
        var parameters = new DialogParameters
        {
            { "Title", title },
            { "Content", content }
        };

        // Disables the close button, the Escape key and backdrop clicks, so closing is left to the
        // dialog component itself.
        var options = new DialogOptions 
        { 
            CloseButton = false,
            MaxWidth = MaxWidth.Medium,
            CloseOnEscapeKey = false,
            BackdropClick = false
        };

        var dialog = await _dialogService.ShowAsync<WarningDialog>("", parameters, options);
        // Awaiting Result holds the caller until the dialog closes.
        await dialog.Result;
    }
}
