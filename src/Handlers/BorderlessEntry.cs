/*
 * Subclass of the MAUI Entry control that adds no members of its own.
 */
using Microsoft.Maui.Controls;

namespace FenroRo.Handlers
{
    public class BorderlessEntry : Entry
    {
        public BorderlessEntry() 
        {
        }
    }
}
