using System;
using System.Collections.Generic;
using Syvilin.Bat.Collector.Properties;
using Syvilin.Wpf.Controls.Models;
using Syvilin.Wpf.Controls.Models.Page;
using Syvilin.Wpf.Resources.StockIcons;

namespace Syvilin.Bat.Collector.Models.Pages
{
    /// <summary>
    /// The feedback page and its detail page; the detail's bar menu tells a positive from a negative feedback.
    /// </summary>
    public class FeedbackModel : IMenuPage
    {
        public string Title => Resources.Feedback;

        public Uri Source { get; set; } = ModelHelper.GetUriFromType(typeof(Views.Feedback.FeedbackView));

        public StockIcon Icon => StockIcon.Feedback;

        /// <summary>
        /// The list page itself has no bar menu.
        /// </summary>
        public Uri BarMenu => null;

        public Uri DetailFeedbackContent { get; } = ModelHelper.GetUriFromType(typeof(Views.Feedback.FeedbackDetailView));

        public Uri DetailPositiveFeedbackBarMenu { get; } = ModelHelper.GetUriFromType(typeof(Views.Feedback.PositiveFeedbackBarMenuView));

        public Uri DetailNegativeFeedbackBarMenu { get; } = ModelHelper.GetUriFromType(typeof(Views.Feedback.NegativeFeedbackBarMenuView));

        /// <summary>
        /// Only the detail page is a child; the two bar menus are not.
        /// </summary>
        public IEnumerable<Uri> GetChildren() => new[] { DetailFeedbackContent };
    }
}
