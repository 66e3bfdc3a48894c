/*
 * Page view model for choosing a feedback kind. It only holds two small cards, one positive and
 * one negative, which are given at construction and not replaced afterwards.
 */
using Syvilin.Wpf.Controls.Models.Card;
using Syvilin.Wpf.Controls.Models.Page;
using Syvilin.Wpf.Controls.ViewModels;

namespace Syvilin.Bat.Collector.ViewModels.Feedback
{
    public class FeedbackViewModel : PageViewModel
    {
        #region Constructors

        public FeedbackViewModel(PageModel model, ICardSmall positiveFeedbackCard, ICardSmall negativeFeedbackCard) : base(model)
        {
            this.PositiveFeedbackCard = positiveFeedbackCard;
            this.NegativeFeedbackCard = negativeFeedbackCard;
        }

        #endregion

        public ICardSmall PositiveFeedbackCard { get; private set; }

        public ICardSmall NegativeFeedbackCard { get; private set; }
    }
}
