/*
 * Backs the page where the user writes feedback and sends it through the diagnostic service.
 * Changes to the text or to the include-diagnostics flag refresh the send command. The command may
 * run when diagnostics are included or the text is not empty. On execution it first checks that
 * the given service reports running; if it does not, the command shows an error toast, logs a
 * warning and sends nothing. Otherwise it passes a name built from system info, the text and the
 * flag to the diagnostic, then hands two thank-you strings to the optional display callback.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using NLog;
using Settings.Core;
using Syvilin.Bat.Collector.Models.Enums;
using Syvilin.Bat.Collector.Notification;
using Syvilin.Bat.Collector.Properties;
using Syvilin.Bat.Collector.ViewModels.Services;
using Syvilin.Wpf.Commands;
using Syvilin.Wpf.Controls.Models.Page;
using Syvilin.Wpf.Controls.ViewModels;

namespace Syvilin.Bat.Collector.ViewModels.Feedback
{
    public class FeedbackDetailViewModel : PageViewModel
    {
        #region Fields

        private string feedback;
        private bool includeDiagnostics;
        private ICommand sendFeedbackCommand;

        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly SystemInfo systemInfo;

        private readonly FeedbackType type;
        private readonly IDiagnostic diagnostic;

        private readonly IServiceBaseViewModel serviceVm;

        /// <summary>
        /// May be null; the send command skips it then.
        /// </summary>
        private readonly Action<string, string> displayAction;

        private const string DIAGNOSTIC_NAME_DELIMITER = "_";
        private const string UNKNOWN_USER = "unknown";

        #endregion

        #region Constructors

        public FeedbackDetailViewModel(PageModel model, FeedbackType type, SystemInfo systemInfo, IDiagnostic diagnostic, IServiceBaseViewModel serviceVm, Action<string, string> displayAction)
            : base(model)
        {
            this.type = type;

            this.systemInfo = systemInfo ?? throw new ArgumentNullException(nameof(systemInfo));

            this.diagnostic = diagnostic ?? throw new ArgumentNullException(nameof(diagnostic));

            this.serviceVm = serviceVm ?? throw new ArgumentNullException(nameof(serviceVm));
            this.displayAction = displayAction;

            // Going through the setter creates the send command on first use and refreshes its
            // state, so diagnostics start included and sending is allowed even with an empty text.
            this.IncludeDiagnostics = true;
        }

        #endregion

        #region Properties

        public string Feedback
        {
            get => feedback;

            set
            {
                SetProperty(ref feedback, value);
                UpdateCanSendFeedback();
            }
        }

        public bool IncludeDiagnostics
        {
            get => includeDiagnostics;

            set
            {
                SetProperty(ref includeDiagnostics, value);
                UpdateCanSendFeedback();
            }
        }

        #endregion

        #region Commands

        public ICommand SendFeedbackCommand => sendFeedbackCommand ?? (sendFeedbackCommand = new RelayCommand(
             () =>
             {
                 if (!this.serviceVm.IsRunning)
                 {
                     ToastNotifier.ShowError(Resources.CannotSendFeedback);
                     logger.Warn(Resources.CannotSendFeedback);
                     return;
                 }

                this.diagnostic.SendFeedback(GetDiagnosticName(), this.Feedback, IncludeDiagnostics);

                this.displayAction?.Invoke(Resources.ThanksForFeedback, Resources.WeWillInformYou);
             },
             () => IncludeDiagnostics || !string.IsNullOrEmpty(this.Feedback)));

        #endregion

        #region Methods

        /// <summary>
        /// Casts back to RelayCommand because only that type offers the refresh, and the command
        /// property only ever creates a RelayCommand.
        /// </summary>
        private void UpdateCanSendFeedback()
        {
            ((RelayCommand)SendFeedbackCommand).RefreshCanExecuteChanged();
        }

        /// <summary>
        /// Joins product name, language, terminal id, user and feedback type with underscores, and
        /// also turns the spaces in the first two into underscores. For example, product "Windows
        /// 10 Pro", language "en-US", terminal 42 and no logged user give
        /// "Windows_10_Pro_en-US_42_unknown_" followed by the type name.
        /// </summary>
        private string GetDiagnosticName()
        {
            List<string> handlePieces = new List<string>
            {
                this.systemInfo.WindowsProductName.Replace(" ", DIAGNOSTIC_NAME_DELIMITER),
                this.systemInfo.SystemLanguage.Replace(" ", DIAGNOSTIC_NAME_DELIMITER),
                this.systemInfo.TerminalId.ToString(),
            };

            string userName = UNKNOWN_USER;

            // Both a null and an empty user name fall back to "unknown".
            if (!(this.systemInfo.LoggedUserName is null) && !this.systemInfo.LoggedUserName.Equals(string.Empty))
            {
                userName = this.systemInfo.LoggedUserName;
            }

            handlePieces.Add(userName);
            handlePieces.Add(this.type.ToString());

            return string.Join(DIAGNOSTIC_NAME_DELIMITER, handlePieces);
        }

        #endregion
    }
}
