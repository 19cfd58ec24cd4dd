/*
 * Gives the selected contact's grid row a light blue background and every other row no inline
 * style.
 */
using MudBlazor;

namespace Photino.Components.Pages
{
    public partial class ContactPage
    {
        private string GetRowStyle(Photino.Data.Contact contact, int index)
        {
            if (contact != selectedContact)
            {
                return "";
            }

            return "background-color: lightblue;";
        }
    }
}
