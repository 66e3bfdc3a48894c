/*
 * Abstract base for view models, adding no members to ReactiveObject.
 */
using Syvilin.Wpf.Mvvm;
using Syvilin.Wpf.Mvvm.Observable;
using Syvilin.Wpf.Properties;
using System.Reactive;
using ReactiveUI;

namespace Syvilin.Wpf.Mvvm
{
    public abstract class ViewModel : ReactiveObject
    {}
}
