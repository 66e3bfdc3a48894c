/*
 * Lists every registered AI provider in an MDI document grid, shows which purposes its catalog
 * models cover, and lets the user tick one provider as the default for text, vision or image
 * generation. When the form is shown it loads the model catalog, then RefreshRows rebuilds every
 * row from freshly loaded settings plus the cached catalog. Ticking a checkbox commits the edit at
 * once, writes that purpose's default to the settings store, and rebuilds the grid so the old tick
 * in that column clears. A _loading flag keeps rebuilds from re-entering the save handler, and a
 * lifetime token cancels a pending load when the form closes.
 */
namespace Desktop.WinForms;

using System.Windows.Forms;
using Providers.AI;
using Providers.AI.Providers;
using Serilog;

/// <summary>
/// Manages user-chosen default providers and default models for each core AI purpose.
/// </summary>
public sealed class AiProviderSelectionDocumentForm : Form
{
    /// <summary>
    /// The order of this array fixes the grid and filter layout: Purposes[i] belongs to grid column
    /// i + 2 and to filter index i + 1, and RefreshRows and OnProviderDefaultChanged both depend on
    /// that mapping.
    /// </summary>
    private static readonly (AiModelCapability Capability, string Label)[] Purposes =
    [
        (AiModelCapability.TextGeneration, "Text"),
        (AiModelCapability.VisionAnalysis, "Vision"),
        (AiModelCapability.ImageGeneration, "Image generation"),
    ];

    private readonly IAiProviderSettingsStore _settingsStore;
    private readonly AiModelCatalogService _catalog;
    private readonly DataGridView _providers = CreateGrid();
    private readonly ComboBox _purposeFilter = new() { DropDownStyle = ComboBoxStyle.DropDownList, Width = 180 };
    private readonly Label _status = new() { AutoSize = true, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
    /// <summary>
    /// Its token goes to every catalog load, so a load still running at close ends as a
    /// cancellation that LoadCatalogAsync swallows.
    /// </summary>
    private readonly CancellationTokenSource _lifetime = new();
    private readonly Action<AiProviderKey> _openProvider;

    /// <summary>
    /// Stays null until a catalog load succeeds; until then RefreshRows gives each provider no
    /// capabilities and the status "Catalog not loaded".
    /// </summary>
    private AiProviderCatalog? _catalogData;
    /// <summary>
    /// True while RefreshRows adds rows, so the CellValueChanged events raised by Rows.Add are
    /// ignored instead of being saved as user choices.
    /// </summary>
    private bool _loading;

    internal AiProviderSelectionDocumentForm(IAiProviderSettingsStore settingsStore, AiModelCatalogService catalog, Action<AiProviderKey> openProvider)
    {
        _settingsStore = settingsStore;
        _catalog = catalog;
        _openProvider = openProvider;
        bool usesVault = settingsStore is AiProviderVaultService;

        Text = "AI Providers & Models";
        Size = new System.Drawing.Size(1100, 720);
        MinimumSize = new System.Drawing.Size(780, 500);

        // Index 0 means no filter; indices 1 to 3 follow Purposes order and are mapped back with
        // SelectedIndex - 1.
        _purposeFilter.Items.AddRange(new object[] { "All purposes" }.Concat(Purposes.Select(item => item.Label)).ToArray());
        _purposeFilter.SelectedIndex = 0;
        _purposeFilter.SelectedIndexChanged += (_, _) => RefreshRows();

        this._providers.Columns.Add(new DataGridViewTextBoxColumn
        {
            Name = "Provider",
            HeaderText = "Provider",
            Width = 180,
            ReadOnly = true,
            SortMode = DataGridViewColumnSortMode.Automatic,
        });

        this._providers.Columns.Add(new DataGridViewTextBoxColumn
        {
            Name = "Capabilities",
            HeaderText = "Available purposes",
            Width = 220,
            ReadOnly = true,
            SortMode = DataGridViewColumnSortMode.Automatic,
        });

        // Adds the checkbox columns at grid indices 2, 3 and 4; they are left editable here
        // because RefreshRows sets read-only per cell.
        foreach ((AiModelCapability capability, string label) in Purposes)
        {
            _ = _providers.Columns.Add(new DataGridViewCheckBoxColumn
            {
                Name = GetDefaultColumn(capability),
                HeaderText = $"Default {label}",
                Width = 130,
                SortMode = DataGridViewColumnSortMode.Automatic,
            });
        }

        _ = this._providers.Columns.Add(new DataGridViewTextBoxColumn
        {
            Name = "Status",
            HeaderText = "Catalog status",
            AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
            ReadOnly = true,
            SortMode = DataGridViewColumnSortMode.Automatic,
        });

        _providers.CellValueChanged += OnProviderDefaultChanged;
        // A checkbox click only marks the cell dirty; committing at once makes CellValueChanged
        // fire on the click rather than when focus leaves the cell.
        _providers.CurrentCellDirtyStateChanged += (_, _) =>
        {
            if (_providers.IsCurrentCellDirty)
            {
                _ = _providers.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        };
        _providers.CellDoubleClick += (_, args) =>
        {
            // Header double-clicks have RowIndex -1 and are skipped; the provider key comes from
            // the row Tag set in RefreshRows.
            if (args.RowIndex >= 0 && _providers.Rows[args.RowIndex].Tag is AiProviderKey provider)
            {
                _openProvider(provider);
            }
        };

        Button refresh = new() { Text = "Refresh live catalogs", AutoSize = true };
        refresh.Click += async (_, _) => await LoadCatalogAsync(forceRefresh: true);

        Button openProviderButton = new() { Text = "Open provider", AutoSize = true };
        openProviderButton.Click += (_, _) =>
        {
            if (_providers.CurrentRow?.Tag is AiProviderKey provider)
            {
                _openProvider(provider);
            }
        };

        FlowLayoutPanel toolbar = new()
        {
            Dock = DockStyle.Top,
            AutoSize = true,
            WrapContents = false,
            Padding = new Padding(8),
        };

        toolbar.Controls.Add(new Label { Text = "Show providers for:", AutoSize = true, Margin = new Padding(3, 8, 6, 3) });
        toolbar.Controls.Add(_purposeFilter);
        toolbar.Controls.Add(refresh);
        toolbar.Controls.Add(openProviderButton);
        toolbar.Controls.Add(_status);

        TabPage selections = new("Providers");
        selections.Controls.Add(_providers);

        TabPage help = new("About")
        {
            Controls =
            {
                new Label
                {
                    Dock = DockStyle.Fill,
                    Padding = new Padding(16),
                    Text = usesVault ? "Choose the default provider for each purpose by selecting its checkbox, then open a provider to choose its default model. Provider inventory, credentials, and named API key selections remain managed in Providers.AI.Manager." : "Choose the default provider for each purpose by selecting its checkbox. A provider can be opened to choose its default model for each purpose and one named API key for all purposes. Provider, model, and key inventory management remains in Providers.AI.Manager.",
                    AutoSize = false,
                }
            }
        };

        TabControl tabs = new() { Dock = DockStyle.Fill };
        tabs.TabPages.AddRange([selections, help]);
        Controls.Add(tabs);
        Controls.Add(toolbar);

        FormClosed += (_, _) =>
        {
            _lifetime.Cancel();
            _lifetime.Dispose();
        };
        // Loading starts on Shown rather than in the constructor, so the window appears first with
        // the loading status.
        Shown += async (_, _) => await LoadCatalogAsync(forceRefresh: false);
    }

    /// <summary>
    /// Stores the fetched catalog, rebuilds the rows and reports totals; for example two providers
    /// with 12 and 30 models give "Loaded 42 models across 2 providers." Any other failure is
    /// logged and shown, and the previous _catalogData is kept.
    /// </summary>
    private async Task LoadCatalogAsync(bool forceRefresh = false)
    {
        _status.Text = "Loading model catalogs...";
        try
        {
            _catalogData = await _catalog.GetCatalogAsync(forceRefresh, _lifetime.Token);
            RefreshRows();
            _status.Text = $"Loaded {_catalogData.Providers.Sum(entry => entry.Models.Count):N0} models across {_catalogData.Providers.Count} providers.";
        }
        catch (OperationCanceledException) when (_lifetime.IsCancellationRequested)
        {
            // Document is closing.
        }
        catch (Exception exception)
        {
            Log.Error(exception, "Unable to load AI provider selection catalog");
            _status.Text = $"Catalog load failed: {exception.Message}";
        }
    }

    private void RefreshRows()
    {
        // A catalog load can finish after an await when the form is already gone; this skips
        // touching disposed controls.
        if (IsDisposed)
        {
            return;
        }

        _loading = true;
        try
        {
            IAiProviderSettings settings = _settingsStore.Load();
            // A null dictionary becomes an empty case-insensitive one so the lookups below work;
            // it is not saved here.
            settings.DefaultProviders ??= new(StringComparer.OrdinalIgnoreCase);
            _providers.Rows.Clear();
            // Index 0, or -1 with nothing selected, means no filter; for example index 2 maps to
            // Purposes[1], VisionAnalysis.
            AiModelCapability? filter = _purposeFilter.SelectedIndex is >= 1 and <= 3 ? Purposes[_purposeFilter.SelectedIndex - 1].Capability : null;
            foreach (IAiProviderDefinition definition in AiProviderRegistry.All.OrderBy(item => item.Key.ToString()))
            {
                AiProviderCatalogEntry? entry = _catalogData?.Providers.FirstOrDefault(item => item.Provider == definition.Key);
                // Capabilities are the union of all model flags; one text model plus one image
                // model give TextGeneration | ImageGeneration, and a missing entry gives None.
                AiModelCapability capabilities = entry is null ? AiModelCapability.None : entry.Models.Aggregate(AiModelCapability.None, (current, model) => current | model.Capabilities);
                // With a filter set, providers lacking that purpose are hidden, which hides every
                // provider while no catalog is loaded.
                if (filter is { } selectedPurpose && !capabilities.HasFlag(selectedPurpose))
                {
                    continue;
                }

                // Values follow column order. A tick shows when the saved string equals this key's
                // name by exact, case-sensitive comparison, even though the dictionary keys ignore
                // case. The status is the entry's error, "Catalog not loaded" without an entry, or
                // empty.
                int row = this._providers.Rows.Add(
                    definition.Key.ToString(),
                    string.Join(", ", Purposes.Where(item => capabilities.HasFlag(item.Capability)).Select(item => item.Label)),
                    settings.DefaultProviders.GetValueOrDefault(nameof(AiModelCapability.TextGeneration)) == definition.Key.ToString(),
                    settings.DefaultProviders.GetValueOrDefault(nameof(AiModelCapability.VisionAnalysis)) == definition.Key.ToString(),
                    settings.DefaultProviders.GetValueOrDefault(nameof(AiModelCapability.ImageGeneration)) == definition.Key.ToString(),
                    entry?.Error ?? (entry is null ? "Catalog not loaded" : string.Empty));
                DataGridViewRow providerRow = _providers.Rows[row];
                providerRow.Tag = definition.Key;
                for (int index = 0; index < Purposes.Length; index++)
                {
                    // Purposes the provider's models do not cover cannot be ticked; index + 2
                    // skips the Provider and Capabilities columns.
                    providerRow.Cells[index + 2].ReadOnly = !capabilities.HasFlag(Purposes[index].Capability);
                }
            }
        }
        catch (Exception exception)
        {
            Log.Error(exception, "Unable to display AI provider selection settings");
            _status.Text = $"Unable to load saved selections: {exception.Message}";
        }
        finally
        {
            _loading = false;
        }
    }

    private void OnProviderDefaultChanged(object? sender, DataGridViewCellEventArgs args)
    {
        // Only a change to true on a checkbox column is saved. Unticking returns without saving,
        // so a default changes only when another provider is ticked. The Status column passes the
        // index test but fails the bool test.
        if (_loading || args.RowIndex < 0 || args.ColumnIndex < 2 || _providers.Rows[args.RowIndex].Tag is not AiProviderKey provider ||
            _providers.Rows[args.RowIndex].Cells[args.ColumnIndex].Value is not bool selected || !selected)
        {
            return;
        }

        // Column 2, 3 or 4 maps to Purposes[0], [1] or [2]; for example column 3 is
        // VisionAnalysis.
        AiModelCapability capability = Purposes[args.ColumnIndex - 2].Capability;
        try
        {
            IAiProviderSettings settings = _settingsStore.Load();
            settings.DefaultProviders ??= new(StringComparer.OrdinalIgnoreCase);
            // The key is the enum name, the same one RefreshRows reads through nameof; each
            // purpose holds one entry, so this replaces the previous default.
            settings.DefaultProviders[capability.ToString()] = provider.ToString();
            SaveDefaults(settings);
            // Rebuilding clears the tick from the previous default in that column; the catch block
            // rebuilds too, so the grid falls back to what is actually saved.
            RefreshRows();
            Log.Information("Selected default AI provider {Provider} for {Purpose}", provider, capability);
        }
        catch (Exception exception)
        {
            Log.Error(exception, "Unable to save default AI provider for {Purpose}", capability);
            _status.Text = $"Unable to save default provider: {exception.Message}";
            RefreshRows();
        }
    }

    /// <summary>
    /// A vault-backed store gets its own SaveDefaults call; any other store saves the whole
    /// settings object.
    /// </summary>
    private void SaveDefaults(IAiProviderSettings settings)
    {
        if (_settingsStore is AiProviderVaultService vaultStore)
        {
            vaultStore.SaveDefaults(settings);
            return;
        }

        _settingsStore.Save(settings);
    }

    private static string GetDefaultColumn(AiModelCapability capability) => $"Default{capability}";

    /// <summary>
    /// The grid itself stays editable so checkbox cells can be ticked; text columns are read-only
    /// per column and uncovered purposes per cell.
    /// </summary>
    private static DataGridView CreateGrid() => new()
    {
        Dock = DockStyle.Fill,
        ReadOnly = false,
        AllowUserToAddRows = false,
        AllowUserToDeleteRows = false,
        MultiSelect = false,
        SelectionMode = DataGridViewSelectionMode.FullRowSelect,
        AutoGenerateColumns = false,
        RowHeadersVisible = false,
        ColumnHeadersVisible = true,
        BackgroundColor = System.Drawing.SystemColors.Window,
    };
}
