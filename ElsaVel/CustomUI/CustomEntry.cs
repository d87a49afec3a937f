/*
 * Extends Entry with an EntryType value held in a plain, non-bindable property.
 */
using ElsaVel.BusinessLogic.Enums;
using Xamarin.Forms;

namespace ElsaVel.CustomUI
{
    public class CustomEntry : Entry
    {
        public CustomEntry()
        {
        }

        public EntryType EntryType { get; set; }
    }
}
