/*
 * Code-behind for the page served at /help, holding one MudBlazor transition value set to Slide.
 */
using Microsoft.AspNetCore.Components;

namespace Photino.Components.Pages;


[Route("/help")]
public partial class HelpPage : ComponentBase
{

    MudBlazor.Transition transition = MudBlazor.Transition.Slide;
}
