/*
 * Fixed HTML tag strings for building simple markup: line breaks, bold text and unordered lists.
 */
namespace Utilities.Constants
{
    public static class HTML
    {
        public static string LineBreakTag
        {
            get
            {
                return "<br>";
            }
        }
        public static string UnorderedListOpenTag
        {
            get
            {
                return "<ul>";
            }
        }
        public static string UnorderedListCloseTag
        {
            get
            {
                return "</ul>";
            }
        }
        /// <summary>
        /// Only an opening tag is offered for list items; in HTML, a following li or the closing ul
        /// ends the item.
        /// </summary>
        public static string ListItemTag
        {
            get
            {
                return "<li>";
            }
        }
        public static string BoldOpenTag
        {
            get
            {
                return "<b>";
            }
        }
        public static string BoldCloseTag
        {
            get
            {
                return "</b>";
            }
        }
    }
}
