/*
 * Builds the application's view models on demand, one per property getter. Each getter gathers its
 * dependencies into a dictionary keyed by name and passes it to ContainerLocator.Resolve. The four
 * page models created in the constructor are the shared state: they supply the menu lists, bar
 * menus and content Uris that most getters need. Getters call one another, so reading
 * MainWindowViewModel walks down through the page, card and bar-menu properties. Navigation is
 * wrapped in Action closures that look up MainWindowViewModel only when invoked, so view models
 * built before the main window can still drive it.
 */
namespace Syvilin.Bat.Collector.IoC
{
	using Syvilin.Bat.Collector.Helpers;
	using Syvilin.Bat.Collector.Models;
	using Models.Enums;
	using Models.Pages;
	using Repository.Sensor;
	using Service_References.Modbus;
	using Service_References.WebApi;
	using Syvilin.Bat.Modbus.Common;
	using ViewModels;
	using ViewModels.Cloud;
	using ViewModels.Dialogs;
	using ViewModels.Feedback;
	using System;
	using ViewModels.Helper;
	using ViewModels.Home;
	using ViewModels.Sensor;
	using ViewModels.Sensor.Add;
	using System.Collections.Generic;
	using System.Linq;
	using Views;
	using MahApps.Metro.Controls.Dialogs;
	using Syvilin.Bat.Collector.Models.Watcher;
	using Syvilin.Bat.Collector.ViewModels.Services;
	using Syvilin.Bat.Collector.Views.Dialogs;
	using Syvilin.Wpf.Controls.Models;
	using Syvilin.Wpf.Controls.Models.Card;
	using Syvilin.Wpf.Controls.Models.Navigation;
	using Syvilin.Wpf.Controls.Models.Page;
	using Syvilin.Wpf.Controls.ViewModels;
	using Syvilin.Wpf.Controls.ViewModels.Card;
	using Syvilin.Wpf.Controls.ViewModels.Navigation;
	using Syvilin.Wpf.StockIcons;
	using Properties;
	using Settings;
	using Settings.Core;
	using SettingsRepository = Settings.DataSourceSettings.Modbus.ModbusManagerSettings;

	/// <summary>
	/// Public getters are the entry points. Private getters and helper methods only feed them.
	/// Every read of a getter builds a new dictionary and resolves again, including every nested
	/// getter it calls.
	/// </summary>
	public class ViewModelLocator
	{
		/// <summary>
		/// The home page model is also the first main-menu entry, so it sits at selection index 0.
		/// </summary>
		private readonly HomeModel homeModel;

		/// <summary>
		/// The sensors page model supplies the sensors bar menu and the content Uris for the
		/// detail, add and edit views. It is main-menu index 1.
		/// </summary>
		private readonly SensorsModel sensorsModel;

		/// <summary>
		/// The cloud page model supplies the login and application-settings content. It is
		/// main-menu index 2.
		/// </summary>
		private readonly CloudModel cloudModel;

		/// <summary>
		/// The feedback page model is the only optional-menu entry. Its two bar-menu Uris also tell
		/// positive feedback from negative.
		/// </summary>
		private readonly FeedbackModel feedbackModel;

		/// <summary>
		/// This is recomputed on each read. It is passed as the bar menu when sub content has no
		/// bar menu of its own.
		/// </summary>
		private Uri EmptyView => ModelHelper.GetUriFromType( typeof(EmptyView) );

		public ViewModelLocator()
		{
			// In the designer the constructor stops here, leaving all four models null and
			// skipping SetupViewModels.
			if ( DesignerHelper.IsInDesignMode() )
			{
				return;
			}

			// The models must exist before SetupViewModels runs, because the getters it reads use
			// them.
			this.homeModel = new HomeModel();
			this.sensorsModel = new SensorsModel();
			this.cloudModel = new CloudModel();
			this.feedbackModel = new FeedbackModel();

			this.SetupViewModels();
		}

		public MainWindowViewModel MainWindowViewModel
		{
			get
			{
				// The same connection view model goes both into the dialog's logout callback and
				// into the dictionary under connectionVm.
				var cloudConnectionVm = ContainerLocator.Resolve<CloudConnectionViewModel>();
				// When the dialog invokes its callback, the connection view model's logout command
				// runs with a null parameter.
				var dialog = new LoginDialog(DialogCoordinator.Instance,
					ContainerLocator.Resolve<TryLoginDialog>(), () =>
					{
						cloudConnectionVm.LogoutCommand.Execute( null );
					} );

				// The pages are listed in the order home, sensors, cloud, feedback. Each entry
				// comes from its own getter, so building this list resolves all four page view
				// models and their cards.
				var pages = new List<PageViewModel>
				{
					this.HomeViewModel,
					this.SensorsViewModel,
					this.CloudViewModel,
					this.FeedbackViewModel
				};

				var navigation = ContainerLocator.Resolve<INavigationService>();

				var dict = new Dictionary<string, object>
				{
					{ "dialog", dialog },
					{ "navService", navigation},
					{ "pages", pages },
					{ "connectionVm", cloudConnectionVm }
				};

				// The dialog, navigation service, page list and connection view model reach the
				// main window view model only through this dictionary.
				return ContainerLocator.Resolve<MainWindowViewModel>( dict );
			}
		}

		public AboutDialogViewModel AboutDialogViewModel => ContainerLocator.Resolve<AboutDialogViewModel>();

		#region Home

		public HomeViewModel HomeViewModel
		{
			get
			{
				// The PageModel pairs the shared menu lists with the home bar menu. The home model
				// itself is the default detail.
				var dict = new Dictionary<string, object>
				{
					{
						"model", new PageModel
						{
							MainMenuItems = this.GetMainMenuItems(),
							OptionalMenuItems = this.GetOptionalMenuItems(),
							BarMenu = this.homeModel.BarMenu,
							DefaultDetail = this.homeModel
						}
					},
					{ "sensorCard", this.SensorsViewModel.Overview},
					{ "cloudCard", this.CloudViewModel.Overview}
				};

				return ContainerLocator.Resolve<HomeViewModel>( dict );
			}
		}

		public HomeBarMenuViewModel HomeBarMenuViewModel
		{
			get
			{
				// The cloud connection view model and the sensors view model are passed in as the
				// two watchers.
				var dict = new Dictionary<string, object>
				{
					{ "connectionWatcher", this.CloudConnectionViewModel},
					{ "sensorWatcher", this.SensorsViewModel}
				};

				return ContainerLocator.Resolve<HomeBarMenuViewModel>( dict );
			}
		}

		#endregion Home

		#region Sensors

		public SensorsViewModel SensorsViewModel
		{
			get
			{
				// The filter view model is resolved alongside the sensors view model and handed
				// over as filterVm.
				var dict = new Dictionary<string, object>
				{
					{ "model", this.GetSensorsContent() },
					{ "repository", ContainerLocator.Resolve<ISensorDataRepository>() },
					{
						"showDetailAction",
						CreateActionForDisplaySubContent( this.sensorsModel.DetailContent,
							this.sensorsModel.DetailBarMenu )
					},
					{ "filterVm", this.SensorFilterViewModel }
				};

				return ContainerLocator.Resolve<SensorsViewModel>( dict );
			}
		}

		public SensorFilterViewModel SensorFilterViewModel => ContainerLocator.Resolve<SensorFilterViewModel>();

		public SensorsBarMenuViewModel SensorsBarMenuViewModel
		{
			get
			{
				var dict = new Dictionary<string, object>
				{
					{ "switchToDetailAction", this.CreateActionForDisplayMenu( this.sensorsModel, false ) },
					{
						"addSensorAction",
						CreateActionForDisplaySubContent( this.sensorsModel.AddSensor, this.EmptyView )
					},
					{ "watcher", this.SensorsViewModel }
				};

				return ContainerLocator.Resolve<SensorsBarMenuViewModel>( dict );
			}
		}

		public SensorDetailViewModel SensorDetailViewModel
		{
			get
			{
				// The selected sensor falls back to the previously selected one.
				var sensor = this.GetSelectedSensor();
				// With neither sensor available there is nothing to show. The getter then steps
				// back once in navigation history and returns null instead of resolving.
				if ( sensor == null )
				{
					var goBack = CreateActionForGoBack();
					goBack?.Invoke();
					return null;
				}

				var dict = new Dictionary<string, object>
				{
					{ "model", this.GetSensorsContent() },
					{ "detail", sensor },
					{ "filterVm", this.SensorDetailFilterViewModel }
				};

				return ContainerLocator.Resolve<SensorDetailViewModel>( dict );
			}
		}

		public SensorDetailFilterViewModel SensorDetailFilterViewModel
		{
			get
			{
				// The selected sensor may be null here, which the null-conditional reads below
				// absorb.
				var selectedSensor = this.GetSelectedSensor();

				var dict = new Dictionary<string, object>
				{
					{
						"from",
						GetSampleTimeStamp( selectedSensor?.HourSamples.LastOrDefault() )
					},
					{ "to", GetSampleTimeStamp( selectedSensor?.HourSamples.FirstOrDefault() ) }
				};

				return ContainerLocator.Resolve<SensorDetailFilterViewModel>( dict );
			}
		}

		/// <summary>
		/// SensorsViewModel is read up to three times, and each read runs its getter and resolves
		/// again. The result can still be null when neither property is set.
		/// </summary>
		private SensorViewModel GetSelectedSensor()
		{
			return this.SensorsViewModel.SelectedSensor != null
				? this.SensorsViewModel.SelectedSensor
				: this.SensorsViewModel.PreviousSelectedSensor;
		}

		/// <summary>
		/// A null model yields the current time instead of a sample timestamp.
		/// </summary>
		private static DateTimeOffset GetSampleTimeStamp(SensorDataViewModel model)
		{
			return model?.Sample.TimeStamp ?? DateTimeOffset.Now ;
		}

		public SensorDetailBarMenuViewModel SensorDetailBarMenuViewModel
		{
			get
			{
				var dict = new Dictionary<string, object>
				{
					{ "detail", this.GetSelectedSensor() },
					{ "editSensorAction",
						CreateActionForDisplaySubContent( this.sensorsModel.EditSensor, this.EmptyView ) }
				};

				return ContainerLocator.Resolve<SensorDetailBarMenuViewModel>( dict );
			}
		}

		public SensorAddWizardViewModel SensorAddWizardViewModel
		{
			get
			{
				// Each read creates a new SensorValidator over the sensors view model.
				// closeWizardAction steps back one navigation entry.
				var dict = new Dictionary<string, object>
				{
					{ "model", this.GetSensorsContent() },
					{ "closeWizardAction", CreateActionForGoBack() },
					{ "contentVm", this.AddSensorViewModel },
					{ "sensorsVm", this.SensorsViewModel },
					{ "validator", new SensorValidator( this.SensorsViewModel ) }
				};

				return ContainerLocator.Resolve<SensorAddWizardViewModel>( dict );
			}
		}

		private AddSensorViewModel AddSensorViewModel
		{
			get
			{
				// The first settings source that is a ModbusManagerSettings (aliased
				// SettingsRepository) is picked. With no such source, or a null mapping, an empty
				// dictionary stands in, so uidMappings is never null.
				var settings = ContainerLocator.Resolve<ManagerSettings>().Settings
					.Sources.FirstOrDefault(
						f => f is SettingsRepository ) as SettingsRepository;
				var uidMapping = settings?.UidMapping ?? new Dictionary<string, string>();
				var apiCommands = ContainerLocator.Resolve<IWebApiCommands>();
				var dict = new Dictionary<string, object>
				{
					{ "apiCommands", apiCommands },
					{ "modbusCommands", ContainerLocator.Resolve<IModbusCommands>() },
					{ "sensors", ContainerLocator.Resolve<ISensorsWatcher>() },
					{ "uidMappings", uidMapping }
				};

				return ContainerLocator.Resolve<AddSensorViewModel>( dict );
			}
		}

		public SensorEditViewModel SensorEditViewModel
		{
			get
			{
				// closeAction steps back one entry. goToSectionMenuAction tries two steps,
				// skipping any step for which CanGoBack is false.
				var dict = new Dictionary<string, object>
				{
					{ "closeAction", CreateActionForGoBack() },
					{ "goToSectionMenuAction", CreateActionForGoBack( 2 ) },
					{ "sensorsVm", this.SensorsViewModel },
					{ "validator", new SensorValidator( this.SensorsViewModel ) },
					{ "deviceCommands", ContainerLocator.Resolve<IModbusCommands>() },
					{ "repository", ContainerLocator.Resolve<ISensorDataRepository>() }
				};
				return ContainerLocator.Resolve<SensorEditViewModel>( dict );
			}
		}

		/// <summary>
		/// Each call returns a new PageModel with fresh menu lists, so the sensor views get equal
		/// but separate page models.
		/// </summary>
		private PageModel GetSensorsContent()
		{
			return new PageModel
			{
				MainMenuItems = this.GetMainMenuItems(), OptionalMenuItems = this.GetOptionalMenuItems(),
				BarMenu = this.sensorsModel.BarMenu, DefaultDetail = this.sensorsModel
			};
		}

		#endregion Sensors

		#region Cloud

		public CloudViewModel CloudViewModel
		{
			get
			{
				// The cloud page passes a null bar menu, unlike home and sensors.
				var dict = new Dictionary<string, object>
				{
					{
						"model", new PageModel
						{
							MainMenuItems = this.GetMainMenuItems(), OptionalMenuItems = this.GetOptionalMenuItems(),
							BarMenu = null, DefaultDetail = this.cloudModel
						}
					},
					{ "batCloudCard", this.BatCloudCardViewModel },
					{ "connectionCard", this.ConnectionCardViewModel },
					{ "sensorsCard", this.SensorsCardViewModel },
					{ "settingsCard", this.SettingsCardViewModel }
				};

				return ContainerLocator.Resolve<CloudViewModel>( dict );
			}
		}

		public CloudBarMenuViewModel CloudBarMenuViewModel
		{
			get
			{
				var dict = new Dictionary<string, object>
				{
					{ "switchToDetailAction", this.CreateActionForDisplayMenu( this.cloudModel ) },
					{ "watcher", this.CloudConnectionViewModel }
				};

				return ContainerLocator.Resolve<CloudBarMenuViewModel>( dict );
			}
		}

		public CloudConnectionViewModel CloudConnectionViewModel
		{
			get
			{
				// successLoginAction leaves the login content after a successful login.
				// servicesManager comes from the ServicesManagerViewModel getter.
				var dict = new Dictionary<string, object>
				{
					{ "commands", ContainerLocator.Resolve<IWebApiCommands>() },
					{ "systemInfo", ContainerLocator.Resolve<SystemInfo>() },
					{ "successLoginAction", this.GetActionForSuccessLoginToCloud() },
					{ "servicesManager", this.ServicesManagerViewModel }
				};

				return ContainerLocator.Resolve<CloudConnectionViewModel>( dict );
			}
		}

		public ViewModels.Cloud.Settings.ApplicationSettingsViewModel ApplicationSettingsViewModel
		{
			get
			{
				// Two diagnostic objects are passed: whatever is registered for IDiagnostic, and
				// the Modbus connection commands.
				var list = new List<IDiagnostic>
				{
					ContainerLocator.Resolve<IDiagnostic>(),
					ContainerLocator.Resolve<ModbusConnectionCommands>()
				};
				var dict = new Dictionary<string, object>
				{
					{ "settingsRepository", ContainerLocator.Resolve<IDiagnosticSettingsManager>() },
					{ "diagObjects", list }
				};

				return ContainerLocator.Resolve<ViewModels.Cloud.Settings.ApplicationSettingsViewModel>( dict );
			}
		}

		public ServicesManagerViewModel ServicesManagerViewModel
		{
			get
			{
				// This is a single named argument rather than a dictionary: services receives the
				// list from SystemServices.
				return ContainerLocator.Resolve<ServicesManagerViewModel>( "services", this.SystemServices );
			}
		}

		private IEnumerable<ServiceBaseViewModel> SystemServices
		{
			get
			{
				// The Modbus service is the only service listed.
				var services = new List<ServiceBaseViewModel>
				{
					ContainerLocator.Resolve<ModbusServiceViewModel>()
				};
				return services;
			}
		}

		private Action GetActionForSuccessLoginToCloud()
		{
			return () =>
			{
				// The main window view model is resolved when the action runs, not when it is
				// created.
				var vm = ContainerLocator.Resolve<MainWindowViewModel>();
				// Navigation goes back only when the shown detail page is the cloud login content
				// and history allows it. A login that finishes elsewhere leaves navigation
				// untouched.
				if ( vm.CurrentPageViewModel.DetailPage.Source == this.cloudModel.LoginContent && vm.CanGoBack )
				{
					( (System.Windows.Input.ICommand)vm.GoBackCommand ).Execute( null );
				}
			};
		}

		public CardSmallViewModel BatCloudCardViewModel
		{
			get
			{
				// The BAT Cloud card opens the cloud login content with an empty bar menu.
				var dict = new Dictionary<string, object>
				{
					{ "icon", PackIconStockIconsKind.FARCloud },
					{ "title", "BAT Cloud" },
					{
						"switchToDetailAction",
						CreateActionForDisplaySubContent( this.cloudModel.LoginContent, this.EmptyView )
					}
				};
				var cardBaseViewModel = ContainerLocator.Resolve<CardSmallViewModel>( dict );
				// The logged-out warning state is set on the card after it is resolved.
				cardBaseViewModel.Status = "You are not logged in";
				cardBaseViewModel.StateIcon = PackIconStockIconsKind.FARCloud;
				cardBaseViewModel.Flag = CardState.Warning;

				return cardBaseViewModel;
			}
		}

		public CardSmallViewModel ConnectionCardViewModel
		{
			get
			{
				// With a null action the card opens nothing. Its status text comes from the
				// resources.
				var dict = new Dictionary<string, object>
				{
					{ "icon", PackIconStockIconsKind.FARCloud },
					{ "title", "Data availability" },
					{ "switchToDetailAction", null }
				};
				var cardBaseViewModel = ContainerLocator.Resolve<CardSmallViewModel>( dict );
				cardBaseViewModel.StateIcon = PackIconStockIconsKind.FARCloud;
				cardBaseViewModel.Flag = CardState.Neutral;
				cardBaseViewModel.Status = Resources.NotImplementedFunction;

				return cardBaseViewModel;
			}
		}

		public CardSmallViewModel SensorsCardViewModel
		{
			get
			{
				// Like the data availability card, this card has no action and takes its status
				// text from the resources.
				var dict = new Dictionary<string, object>
				{
					{ "icon", PackIconStockIconsKind.FARCloud },
					{ "title", "Activity" },
					{ "switchToDetailAction", null }
				};
				var cardBaseViewModel = ContainerLocator.Resolve<CardSmallViewModel>( dict );
				cardBaseViewModel.StateIcon = PackIconStockIconsKind.FARCloud;
				cardBaseViewModel.Flag = CardState.Neutral;
				cardBaseViewModel.Status = Resources.NotImplementedFunction;

				return cardBaseViewModel;
			}
		}

		public CardSmallViewModel SettingsCardViewModel
		{
			get
			{
				// The settings card opens the application-settings content together with its own
				// bar menu and starts in the Normal state.
				var dict = new Dictionary<string, object>
				{
					{ "icon", PackIconStockIconsKind.FARCloud },
					{ "title", "Settings" },
					{
						"switchToDetailAction",
						CreateActionForDisplaySubContent( this.cloudModel.ApplicationSettingsContent,
							this.cloudModel.ApplicationSettingsBarMenu )
					}
				};
				var cardBaseViewModel = ContainerLocator.Resolve<CardSmallViewModel>( dict );
				cardBaseViewModel.StateIcon = PackIconStockIconsKind.MetroCheck;
				cardBaseViewModel.Flag = CardState.Normal;
				cardBaseViewModel.Status = "Everything is set properly";

				return cardBaseViewModel;
			}
		}

		#endregion Cloud

		#region Feedback
		public FeedbackViewModel FeedbackViewModel
		{
			get
			{
				var dict = new Dictionary<string, object>
				{
					{ "model", this.GetFeedbackContent() },
					{ "positiveFeedbackCard", this.PositiveFeedbackViewModel },
					{ "negativeFeedbackCard", this.NegativeFeedbackViewModel }
				};

				return ContainerLocator.Resolve<FeedbackViewModel>( dict );
			}
		}

		public CardSmallViewModel PositiveFeedbackViewModel
		{
			get
			{
				// Both feedback cards open the same DetailFeedbackContent and differ only in
				// bar-menu Uri, which GetFeedbackType later reads.
				var dict = new Dictionary<string, object>
				{
					{ "icon", PackIconStockIconsKind.MiscellaneousDrawing },
					{ "title", string.Empty },
					{ "switchToDetailAction", CreateActionForDisplaySubContent( 
						this.feedbackModel.DetailFeedbackContent, this.feedbackModel.DetailPositiveFeedbackBarMenu) }
				};

				var cardBaseViewModel = ContainerLocator.Resolve<CardSmallViewModel>( dict );
				cardBaseViewModel.Status = string.Empty;
				cardBaseViewModel.Icon = PackIconStockIconsKind.MetroCheck;
				cardBaseViewModel.Flag = CardState.Normal;

				return cardBaseViewModel;
			}
		}

		public CardSmallViewModel NegativeFeedbackViewModel
		{
			get
			{
				// This card differs from the positive card only in its bar menu, icon and Warning
				// flag.
				var dict = new Dictionary<string, object>
				{
					{ "icon", PackIconStockIconsKind.MiscellaneousDrawing },
					{ "title", string.Empty },
					{ "switchToDetailAction", CreateActionForDisplaySubContent(
						this.feedbackModel.DetailFeedbackContent, this.feedbackModel.DetailNegativeFeedbackBarMenu) }
				};

				var cardBaseViewModel = ContainerLocator.Resolve<CardSmallViewModel>( dict );
				cardBaseViewModel.Status = string.Empty;
				cardBaseViewModel.Icon = PackIconStockIconsKind.MiscellaneousDrawing;
				cardBaseViewModel.Flag = CardState.Warning;

				return cardBaseViewModel;
			}
		}

		public FeedbackBarMenuViewModel FeedbackBarMenuViewModel
		{
			get
			{
				// This is a single named argument: icon receives the feedback model's icon.
				return ContainerLocator.Resolve<FeedbackBarMenuViewModel>( "icon", this.feedbackModel.Icon );
			}
		}

		public FeedbackDetailViewModel FeedbackDetailViewModel
		{
			get
			{
				// The method group converts to Action<string, string>, which lets the detail view
				// model show a message through the main window.
				Action<string, string> value = DisplayMessageAsync;

				// The feedback type is computed when this getter is read, from whatever bar menu
				// is current at that moment.
				var dict = new Dictionary<string, object>
				{
					{ "model", this.GetFeedbackContent() },
					{ "type", this.GetFeedbackType() },
					{ "systemInfo", ContainerLocator.Resolve<SystemInfo>() },
					{ "diagnostic", ContainerLocator.Resolve<ModbusConnectionCommands>()},
					{ "serviceVm", ContainerLocator.Resolve<ModbusServiceViewModel>()},
					{"displayAction", value}
				};

				return ContainerLocator.Resolve<FeedbackDetailViewModel>( dict );
			}
		}

		/// <summary>
		/// As async void it is fire-and-forget: the invoking Action returns before the message is
		/// dismissed.
		/// </summary>
		private static async void DisplayMessageAsync(string title, string message)
		{
			var mainWindow = ContainerLocator.Resolve<MainWindow>();
			await mainWindow?.ShowMessageAsync(title, message);
		}

		private FeedbackType GetFeedbackType()
		{
			// The main window's own view model (one instance), whose current page is the one shown.
			var vm = ContainerLocator.Resolve<MainWindowViewModel>();

			// The current page's bar menu shows which card opened the detail.
			// DetailNegativeFeedbackBarMenu gives Negative, and any other value, null included,
			// gives Neutral.
			var barMenu = vm.CurrentPageViewModel.BarMenu;

			if ( barMenu == this.feedbackModel.DetailPositiveFeedbackBarMenu )
			{
				return FeedbackType.Positive;
			}

			return barMenu == this.feedbackModel.DetailNegativeFeedbackBarMenu
				? FeedbackType.Negative
				: FeedbackType.Neutral;
		}

		/// <summary>
		/// Like the cloud page, the feedback page has no bar menu. Each call builds a new
		/// PageModel.
		/// </summary>
		private PageModel GetFeedbackContent()
		{
			return new PageModel
			{
				MainMenuItems = this.GetMainMenuItems(), OptionalMenuItems = this.GetOptionalMenuItems(),
				BarMenu = null , DefaultDetail = this.feedbackModel
			};
		}
		#endregion Feedback
		/// <summary>
		/// Positions in this list serve as selection indices: home 0, sensors 1, cloud 2. A page
		/// missing from the list yields -1.
		/// </summary>
		private List<IMenuPage> GetMainMenuItems()
		{
			return new List<IMenuPage> { this.homeModel, this.sensorsModel, this.cloudModel };
		}

		private List<IMenuPage> GetOptionalMenuItems()
		{
			return new List<IMenuPage> { this.feedbackModel };
		}

		/// <summary>
		/// This runs once from the constructor, after the models exist. It sets the Overview bar
		/// menus that HomeViewModel later hands out as cards.
		/// </summary>
		private void SetupViewModels()
		{
			this.SensorsViewModel.Overview = this.SensorsBarMenuViewModel;
			this.CloudViewModel.Overview = this.CloudBarMenuViewModel;
		}

		/// <summary>
		/// The closure captures both Uris, and the main window view model is looked up on each
		/// invocation.
		/// </summary>
		private static Action CreateActionForDisplaySubContent(Uri content, Uri barMenu)
		{
			return () => ContainerLocator.Resolve<MainWindowViewModel>().ShowSubContent( content, barMenu );
		}

		/// <summary>
		/// The index always comes from the main menu list, and isOptional is passed on to
		/// SelectionChanged unchanged.
		/// </summary>
		private Action CreateActionForDisplayMenu( IMenuPage page, bool isOptional = false )
		{
			return () =>
			{
				var vm = ContainerLocator.Resolve<MainWindowViewModel>();
				var index = this.GetMainMenuItems().IndexOf( page );
				vm.SelectionChanged( index, isOptional );
			};
		}

		/// <summary>
		/// This makes up to repetition backward steps, checking CanGoBack before each one and
		/// skipping, not retrying, steps it refuses. With 2 and one history entry, exactly one step
		/// happens.
		/// </summary>
		private static Action CreateActionForGoBack( int repetition = 1 )
		{
			return () =>
			{
				var vm = ContainerLocator.Resolve<MainWindowViewModel>();
				while ( repetition > 0 )
				{
					if ( vm.CanGoBack )
					{
						( (System.Windows.Input.ICommand)vm.GoBackCommand ).Execute( null );
					}

					repetition--;
				}
			};
		}
	}
}
