/*
 * Opens the provider-selection document and the per-provider documents as MDI children, activating
 * one that is already open instead of creating a duplicate. Open checks its arguments, then gives
 * the new form a callback that opens provider documents with the same owner, store, catalog and
 * layout service. Each window's placement is restored and tracked under keys built from the
 * prefix.
 */
namespace Desktop.WinForms;

using Providers.AI;

/// <summary>Opens the AI selection document.</summary>
public static class AiProviderSelectionDocuments
{
    /// <summary>Opens the singleton provider-selection document.</summary>
    /// <param name="owner">The MDI owner.</param>
    /// <param name="settingsStore">Saved AI selections.</param>
    /// <param name="catalog">Live model catalog service.</param>
    /// <param name="layout">The application's layout manager.</param>
    /// <param name="layoutKeyPrefix">Stable layout key namespace.</param>
    public static void Open(Form owner, IAiProviderSettingsStore settingsStore, AiModelCatalogService catalog, WindowLayoutService layout, string layoutKeyPrefix)
    {
        ArgumentNullException.ThrowIfNull(owner);
        ArgumentNullException.ThrowIfNull(settingsStore);
        ArgumentNullException.ThrowIfNull(catalog);
        ArgumentNullException.ThrowIfNull(layout);
        ArgumentException.ThrowIfNullOrWhiteSpace(layoutKeyPrefix);
        // Documents are attached through MdiParent, so the owner has to be an MDI container.
        if (!owner.IsMdiContainer)
        {
            throw new ArgumentException("The owner must be an MDI container.", nameof(owner));
        }

        #pragma warning disable WFO5001

        // Only one selection document per owner: if one is open it is brought forward.
        if (owner.MdiChildren.OfType<AiProviderSelectionDocumentForm>().FirstOrDefault() is { } existing)
        {
            existing.Activate();
            return;
        }

        // The callback captures the arguments, so provider documents opened from the grid share
        // this owner, store and layout prefix.
        AiProviderSelectionDocumentForm document = new(settingsStore, catalog, provider => OpenProvider(owner, settingsStore, catalog, layout, layoutKeyPrefix, provider)) { MdiParent = owner };
        layout.RestoreAndTrack(document, $"{layoutKeyPrefix}.AiProviderSelection", FormWindowState.Normal, $"{layoutKeyPrefix}.AiProviderSelection");
        document.Show();
        #pragma warning restore WFO5001
    }

    private static void OpenProvider(Form owner, IAiProviderSettingsStore settingsStore, AiModelCatalogService catalog, WindowLayoutService layout, string layoutKeyPrefix, AiProviderKey provider)
    {
        #pragma warning disable WFO5001

        // There is one document per provider key, while documents for different providers can be
        // open side by side.
        if (owner.MdiChildren.OfType<AiProviderSelectionProviderDocumentForm>().FirstOrDefault(form => form.Provider == provider) is { } existing)
        {
            existing.Activate();
            return;
        }

        AiProviderSelectionProviderDocumentForm document = new(provider, settingsStore, catalog)
        {
            MdiParent = owner,
        };
        // For example, prefix "Main" gives "Main.AiProviderSelection." followed by the provider
        // key's name, while the last argument below is the same for every provider document.
        string layoutKey = $"{layoutKeyPrefix}.AiProviderSelection.{provider}";
        layout.RestoreAndTrack(document, layoutKey, FormWindowState.Normal, $"{layoutKeyPrefix}.AiProviderSelection.Provider");
        document.Show();
        #pragma warning restore WFO5001
    }
}
