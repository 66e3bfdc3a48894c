/*
 * Routes a WebView2's permission requests and script dialogs into modal WinForms dialogs owned by
 * the given window. Site permissions get a Yes/No box that defaults to No, and the answer is not
 * saved in the profile. Alert, confirm, prompt and leave-page dialogs get message boxes or a small
 * input form, and long page messages are shortened first.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace Desktop.WinForms;

/// <summary>Connects browser permission, dialog, and browser-prompt events to normal application windows.</summary>
public static class WebView2InteractionPrompts
{
	/// <summary>
	/// Each handler sets its result before returning, so WebView2 reads the user's answer after the
	/// modal box closes.
	/// </summary>
	public static async Task InitializeAsync(WebView2 webView, CoreWebView2Environment? environment, IWin32Window owner)
	{
		ArgumentNullException.ThrowIfNull(webView);
		ArgumentNullException.ThrowIfNull(owner);
		await webView.EnsureCoreWebView2Async(environment);
		var core = webView.CoreWebView2;
		// With the built-in dialogs off, WebView2 raises ScriptDialogOpening for the page's
		// dialogs instead of showing its own.
		core.Settings.AreDefaultScriptDialogsEnabled = false;
		core.PermissionRequested += (_, args) =>
		{
			// The decision covers only this request, so the same site is asked again next time.
			args.SavesInProfile = false;
			var host = Uri.TryCreate(args.Uri, UriKind.Absolute, out var uri) ? uri.DnsSafeHost : "this website";
			var action = args.PermissionKind switch
			{
				CoreWebView2PermissionKind.Notifications => "send notifications",
				CoreWebView2PermissionKind.Geolocation => "access your location",
				CoreWebView2PermissionKind.Microphone => "use your microphone",
				CoreWebView2PermissionKind.Camera => "use your camera",
				CoreWebView2PermissionKind.ClipboardRead => "read clipboard contents",
				CoreWebView2PermissionKind.OtherSensors => "access device sensors",
				CoreWebView2PermissionKind.MidiSystemExclusiveMessages => "send or receive MIDI system-exclusive messages",
				_ => $"use the {args.PermissionKind} permission"
			};
			// Button2 (No) is the default, so pressing Enter denies the request.
			var decision = MessageBox.Show(owner, $"{host} wants to {action}.\r\n\r\nAllow this request?", "Website permission request", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
			args.State = decision == DialogResult.Yes ? CoreWebView2PermissionState.Allow : CoreWebView2PermissionState.Deny;
		};
		core.ScriptDialogOpening += (_, args) =>
		{
			var host = Uri.TryCreate(args.Uri, UriKind.Absolute, out var uri) ? uri.DnsSafeHost : "This website";
			var text = LimitText(args.Message);
			// Alerts are always accepted. Confirm, prompt and leave-page dialogs are accepted only
			// on Yes or Allow, and are otherwise left unaccepted, meaning cancel, no input or stay
			// on the page.
			switch (args.Kind)
			{
				case CoreWebView2ScriptDialogKind.Alert:
					MessageBox.Show(owner, text, "Message from " + host, MessageBoxButtons.OK, MessageBoxIcon.Information);
					args.Accept();
					break;
				case CoreWebView2ScriptDialogKind.Confirm:
					if (MessageBox.Show(owner, text, "Confirmation from " + host, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
						args.Accept();
					break;
				case CoreWebView2ScriptDialogKind.Prompt:
					// The result text is set only when the user accepts; a blocked prompt returns
					// no input.
					if (ShowPrompt(owner, host, text, args.DefaultText, out var response))
					{
						args.ResultText = response;
						args.Accept();
					}
					break;
				case CoreWebView2ScriptDialogKind.Beforeunload:
					// The page's own text is not shown here; a fixed question is used instead.
					if (MessageBox.Show(owner, "This page asks whether you want to leave.", "Leave " + host + "?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
						args.Accept();
					break;
			}
		};
	}

	/// <summary>
	/// Returns true only for Allow, chosen by click or Enter. Block, Escape or closing the form
	/// returns false with an empty response.
	/// </summary>
	private static bool ShowPrompt(IWin32Window owner, string host, string message, string defaultText, out string response)
	{
		using var prompt = new Form { Text = "Input requested by " + host, StartPosition = FormStartPosition.CenterParent, FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false, ClientSize = new Size(480, 150) };
		var label = new Label { AutoSize = false, Location = new Point(12, 12), Size = new Size(456, 48), Text = message };
		var input = new TextBox { Location = new Point(12, 66), Size = new Size(456, 23), Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top, Text = defaultText };
		var accept = new Button { Text = "Allow", DialogResult = DialogResult.OK, Location = new Point(312, 108), Size = new Size(75, 28) };
		var cancel = new Button { Text = "Block", DialogResult = DialogResult.Cancel, Location = new Point(393, 108), Size = new Size(75, 28) };
		prompt.Controls.AddRange(new Control[] { label, input, accept, cancel });
		prompt.AcceptButton = accept;
		prompt.CancelButton = cancel;
		// Selecting the default text on show lets typing replace it at once.
		prompt.Shown += (_, _) =>
		{
			input.SelectAll();
			input.Focus();
		};
		var accepted = prompt.ShowDialog(owner) == DialogResult.OK;
		response = accepted ? input.Text : string.Empty;
		return accepted;
	}

	/// <summary>
	/// A message of 2500 characters becomes its first 2000 followed by an ellipsis, which is 2001
	/// characters.
	/// </summary>
	private static string LimitText(string value, int maximumLength = 2000)
		=> value.Length <= maximumLength ? value : value[..maximumLength] + "…";
}
