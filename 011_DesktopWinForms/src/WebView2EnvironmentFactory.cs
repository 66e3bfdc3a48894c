/*
 * Creates a WebView2 environment whose user-data folder is specific to the running application and
 * sits under the current user's local application-data folder. The folder is created first, and
 * cancellation is checked only before and after the environment is created.
 */
using Microsoft.Web.WebView2.Core;
using System.Reflection;

namespace Desktop.WinForms;

/// <summary>Creates the WebView2 environment used by embedded web pages.</summary>
public static class WebView2EnvironmentFactory
{
	/// <summary>Creates an environment using an application-specific profile under the current user's local application-data folder.</summary>
	public static async Task<CoreWebView2Environment> CreateForCurrentApplicationAsync(CancellationToken cancellationToken = default)
	{
		cancellationToken.ThrowIfCancellationRequested();
		// Fails instead of falling back to a shared folder when no entry assembly name is
		// available.
		var applicationName = Assembly.GetEntryAssembly()?.GetName().Name ?? throw new InvalidOperationException("The current application name could not be determined for WebView2 storage.");
		var localApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
		if (string.IsNullOrWhiteSpace(localApplicationData))
			throw new InvalidOperationException("The local application-data folder could not be resolved for WebView2 storage.");
		// For an entry assembly named Desktop this gives <local app
		// data>\Galvaza\Desktop\WebView2.
		var userDataFolder = Path.Combine(localApplicationData, "Galvaza", applicationName, "WebView2");
		// CreateDirectory does nothing if the folder already exists.
		Directory.CreateDirectory(userDataFolder);
		var environment = await CoreWebView2Environment.CreateAsync(userDataFolder: userDataFolder).ConfigureAwait(false);
		// The token is not passed to CreateAsync, so a cancellation during creation is noticed
		// only once creation has finished.
		cancellationToken.ThrowIfCancellationRequested();
		return environment;
	}
}
