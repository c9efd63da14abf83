using System;

namespace FenreTra.Portable.MenuItems
{
    /// <summary>
    /// One entry of the side menu: its text, its icon file and the page it opens.
    /// </summary>
    public class MasterPageItem
    {
        public string Title { get; set; }
        public string Icon { get; set; }
        public Type TargetType { get; set; }
    }
}
