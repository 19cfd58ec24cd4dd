/*
 * Names the grid toolbar's actions; the click handler matches incoming action strings against
 * these member names.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Photino.Data;
using System.Linq.Expressions;

namespace Photino.Components.Pages
{
    public partial class ContactPage : ComponentBase
    {
        public enum ToolbarAction
        {
            Add,
            Edit,
            Delete,
            Email
        }
    }
}
