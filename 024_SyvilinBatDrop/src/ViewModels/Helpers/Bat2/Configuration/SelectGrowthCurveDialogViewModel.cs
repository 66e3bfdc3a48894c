/*
 * Drives a dialog where the user either picks an existing growth curve through a template, then
 * product, then bird hierarchy, or names a new, empty custom curve. Either choice goes to the
 * flock that the constructor's callback returns when the command runs, and then the dialog closes.
 * Choosing a template cascades through reactive subscriptions: its first product is selected,
 * which in turn selects that product's first bird. The create path checks the name and reports a
 * blank one through INotifyDataErrorInfo, keyed on NewCurveName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using ReactiveUI;
using Splat;
using Syvilin.Bat.Drop.Properties;
using Syvilin.Bat.Drop.ViewModels.Helpers.Configuration;
using DynamicData.Binding;
using System.Reactive.Linq;

namespace Syvilin.Bat.Drop.ViewModels.Helpers.Bat2.Configuration;

public class SelectGrowthCurveDialogViewModel : BaseViewModel, INotifyDataErrorInfo
{
    /// <summary>
    /// Called only when a command runs, so the flock selected at that moment is used; if it returns
    /// null, no curve is assigned but the dialog still closes.
    /// </summary>
    private readonly Func<FlockViewModel?> getSelectedFlock;
    private TemplateCurveViewModel selectedTemplate;
    private ProductCurveViewModel selectedProduct;
    private CurveViewModel selectedBird;
    private string newCurveName;

    public SelectGrowthCurveDialogViewModel(Func<FlockViewModel?> getSelectedFlock)
    {
        this.getSelectedFlock = getSelectedFlock ?? throw new ArgumentNullException(nameof(getSelectedFlock));

        SelectExistingCurveCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            this.Log().Info($"Select curve: (template): {SelectedTemplate.Company}/{SelectedProduct.Product}/{SelectedBird.Name}");

            // Existing curves skip name validation, so an unnamed template curve is still
            // accepted.
            await SelectFlockRoutine(SelectedBird, false).ConfigureAwait(false);
        });

        CreateCurveCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            this.Log().Info($"Select curve: (create new): {NewCurveName}");
            // A new curve is built first and then validated on its Name, which is the text the
            // user typed.
            await SelectFlockRoutine(CreateCustomEmptyCurve(NewCurveName), true).ConfigureAwait(false);
        });

        Templates = TemplateCurves.GetTemplates();

        // WhenValueChanged emits the current value when subscribed by default, so this initial
        // template also cascades to its first product and bird once the subscriptions below
        // attach.
        SelectedTemplate = Templates.FirstOrDefault();
        // Null values are filtered out, so clearing the template leaves the product and bird
        // selections as they were.
        this.WhenValueChanged(x => x.SelectedTemplate)
            .Where(x => x != null)
            .Do(_ => SelectedProduct = SelectedTemplate.Products.FirstOrDefault())
            .Subscribe();

        // Changing the product replaces the bird with that product's first bird, or null if it has
        // none.
        this.WhenValueChanged(x => x.SelectedProduct)
            .Where(x => x != null)
            .Do(_ => SelectedBird = SelectedProduct.Birds.FirstOrDefault())
            .Subscribe();
    }

    public IEnumerable<TemplateCurveViewModel> Templates { get; }

    public TemplateCurveViewModel SelectedTemplate
    {
        get => selectedTemplate;
        set => this.RaiseAndSetIfChanged(ref selectedTemplate, value);
    }

    public ProductCurveViewModel SelectedProduct
    {
        get => selectedProduct;
        set => this.RaiseAndSetIfChanged(ref selectedProduct, value);
    }

    public CurveViewModel SelectedBird
    {
        get => selectedBird;
        set => this.RaiseAndSetIfChanged(ref selectedBird, value);
    }

    public string NewCurveName
    {
        get => newCurveName;
        set => this.RaiseAndSetIfChanged(ref newCurveName, value);
    }

    public ReactiveCommand<Unit, Unit> SelectExistingCurveCommand { get; }

    public ReactiveCommand<Unit, Unit> CreateCurveCommand { get; }

    /// <summary>
    /// Set only by SelectFlockRoutine; GetErrors reads it to decide whether to report the name
    /// error.
    /// </summary>
    public bool HasErrors { get; set; }

    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

    /// <summary>
    /// Returns the single NameEmpty message, and only for NewCurveName while HasErrors is set;
    /// every other property, or a null or empty name, gets null.
    /// </summary>
    public IEnumerable GetErrors(string? propertyName)
    {
        if (!string.IsNullOrEmpty(propertyName) && HasErrors && propertyName == nameof(NewCurveName))
        {
            return new List<string> { Resources.NameEmpty };
        }

        return null;
    }

    /// <summary>
    /// A blank name sets the error, raises ErrorsChanged for NewCurveName and returns without
    /// closing, so the user can correct it. Otherwise the error flag is cleared, the curve is
    /// assigned and the dialog closes.
    /// </summary>
    private async Task SelectFlockRoutine(CurveViewModel curve, bool validateName)
    {
        if (validateName && string.IsNullOrWhiteSpace(curve.Name))
        {
            HasErrors = true;
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(nameof(NewCurveName)));
            return;
        }

        HasErrors = false;
        var flock = getSelectedFlock();
        if (flock is not null)
        {
            flock.SelectedCurve = curve;
        }

        // Clears the typed name so the field is empty if this instance is shown again.
        NewCurveName = string.Empty;
        await CloseLastDialogAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Builds a 30-point curve with only the days set: days 0 to 6 one by one, then weekly points.
    /// The loop counter day only counts 23 passes (8 to 30), while time supplies the days 7, 14, …
    /// up to 7 × 23 = 161.
    /// </summary>
    private static CurveViewModel CreateCustomEmptyCurve(string name)
    {
        var result = new CurveViewModel(true) { Name = name };
        result.Points.Add(new CurvePointViewModel { Day = 0 });
        result.Points.Add(new CurvePointViewModel { Day = 1 });
        result.Points.Add(new CurvePointViewModel { Day = 2 });
        result.Points.Add(new CurvePointViewModel { Day = 3 });
        result.Points.Add(new CurvePointViewModel { Day = 4 });
        result.Points.Add(new CurvePointViewModel { Day = 5 });
        result.Points.Add(new CurvePointViewModel { Day = 6 });

        ushort time = 7;
        for (ushort day = 8; day <= 30; day++)
        {
            result.Points.Add(new CurvePointViewModel { Day = time });
            time += 7;
        }

        return result;
    }
}
