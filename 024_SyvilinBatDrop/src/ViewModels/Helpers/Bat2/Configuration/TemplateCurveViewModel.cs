/*
 * Arranges curves in a two-level tree: each company owns products and each product owns its
 * CurveViewModel list, Birds. Only the names raise change notifications; the plain lists announce
 * no additions or removals.
 */
using ReactiveUI;
using System.Collections.Generic;
using Syvilin.Bat.Drop.ViewModels.Helpers.Configuration;

namespace Syvilin.Bat.Drop.ViewModels.Helpers.Bat2.Configuration;

public class TemplateCurveViewModel : ReactiveObject
{
    private string company;

    public string Company
    {
        get => company;
        set => this.RaiseAndSetIfChanged(ref company, value);
    }

    public List<ProductCurveViewModel> Products { get; } = new();
}

public class ProductCurveViewModel : ReactiveObject
{
    private string product;

    public string Product
    {
        get => product;
        set => this.RaiseAndSetIfChanged(ref product, value);
    }

    public List<CurveViewModel> Birds { get; } = new();
}
