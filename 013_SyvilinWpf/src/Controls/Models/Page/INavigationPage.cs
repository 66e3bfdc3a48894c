using System;
using System.Collections.Generic;

namespace Syvilin.Wpf.Controls.Models.Page
{
    /// <summary>
    /// A page to navigate to; its children are the sub pages shown under the same menu entry.
    /// </summary>
    public interface INavigationPage
    {
        string Title { get; }
        Uri Source { get; set; }
        IEnumerable<Uri> GetChildren();
    }
}
