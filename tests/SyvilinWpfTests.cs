/*
 * Exercises the platform-independent view-model pieces of Syvilin.Wpf with xUnit: validation of
 * observable objects, relay commands, the wizard view model, page menu mapping and the translation
 * source. Small private subclasses give each base type something concrete to work on. Each Fact
 * builds its own instances, records the events they raise into lists, and asserts on both the
 * values and the recorded events. Only the translation test touches shared static state,
 * TranslationSource.Instance and ResManager, and it restores both in a finally block so other
 * tests see the defaults.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Resources;
using Syvilin.Wpf.Commands;
using Syvilin.Wpf.Controls.Models.Page;
using Syvilin.Wpf.Controls.ViewModels;
using Syvilin.Wpf.Controls.ViewModels.Wizard;
using Syvilin.Wpf.Localization;
using Syvilin.Wpf.Mvvm.Observable;
using Syvilin.Wpf.Resources.StockIcons;
using Xunit;

namespace Syvilin.Tests
{
    // Only the WPF-free parts of Syvilin.Wpf (013): WPF's PresentationCore and PresentationFramework
    // don't load under Mono.
    public class SyvilinWpfTests
    {
        /// <summary>
        /// Every property goes through SetPropertyAndValidate, so each assignment re-runs
        /// validation for that property. Name carries a data-annotation rule, while Start and End
        /// share a cross-property rule.
        /// </summary>
        private class Person : ValidatableObservableObject
        {
            private string name;
            private int? start;
            private int? end;

            [Required(ErrorMessage = "Name is required")]
            public string Name
            {
                get => name;
                set => SetPropertyAndValidate(ref name, value);
            }

            public int? Start
            {
                get => start;
                set => SetPropertyAndValidate(ref start, value);
            }

            public int? End
            {
                get => end;
                set => SetPropertyAndValidate(ref end, value);
            }

            // A start after the end is an error of both properties.
            protected override IEnumerable<ValidationResult> AdditionalValidationRules(object value, string propertyName)
            {
                // Comparing int? values with > is lifted and yields false when either side is
                // null, so the rule fires only once both are set, as with Start 5 and End 3.
                if ((propertyName == nameof(Start) || propertyName == nameof(End)) && start > end)
                    return new[] { new ValidationResult("Start after end", new[] { nameof(Start), nameof(End) }) };
                // Any other property, or a pair in order, falls back to the base class rules.
                return base.AdditionalValidationRules(value, propertyName);
            }
        }

        /// <summary>
        /// Holds one nested Person, whose errors the tests expect to appear as errors of Owner.
        /// </summary>
        private class Flock : RecursiveValidatableObservableObject
        {
            private Person owner;

            public Person Owner
            {
                get => owner;
                set => SetPropertyAndValidate(ref owner, value);
            }
        }

        /// <summary>
        /// Uses plain SetProperty rather than SetPropertyAndValidate, yet the tests expect changes
        /// of items inside the collection to surface as changes of Members.
        /// </summary>
        private class Herd : RecursiveValidatableObservableObject
        {
            private ObservableCollection<Person> members;

            public ObservableCollection<Person> Members
            {
                get => members;
                set => SetProperty(ref members, value);
            }
        }

        [Fact]
        public void PropertyErrorsAreRaisedAndClearedAsTheValueChanges()
        {
            // The name is set before the handler is attached, so this valid first value raises
            // nothing that gets recorded.
            var person = new Person { Name = "Anna" };
            var changed = new List<string>();
            person.ErrorsChanged += (s, e) => changed.Add(e.PropertyName);

            person.Name = "";

            Assert.True(person.HasErrors);
            Assert.Equal(new[] { nameof(Person.Name) }, changed);
            // The indexer and Error both report the message followed by a newline.
            Assert.Equal("Name is required\n", person[nameof(Person.Name)]);
            Assert.Equal("Name is required\n", person.Error);

            person.Name = "Berta";

            Assert.False(person.HasErrors);
            Assert.Empty(person.GetErrors(nameof(Person.Name)));
            // With no errors the indexer yields an empty string, not null.
            Assert.Equal(string.Empty, person[nameof(Person.Name)]);
        }

        [Fact]
        public void AnErrorNamingTwoPropertiesIsClearedByValidatingEitherOne()
        {
            var person = new Person { Name = "Anna", Start = 5 };

            // Start 5 against End 3 gives 5 > 3, so one error is filed under both names.
            person.End = 3;

            Assert.Equal("Start after end", person.GetErrors(nameof(Person.End)).Single().ErrorMessage);
            Assert.True(person.HasErrors);

            // Only Start is revalidated here, but 1 > 3 is false, and the shared error is expected
            // to leave End as well.
            person.Start = 1;

            Assert.Empty(person.GetErrors(nameof(Person.End)));
            Assert.False(person.HasErrors);
        }

        [Fact]
        public void ValidateChecksEveryPropertyAtOnce()
        {
            // A fresh Person has null Name, Start and End, so only the Required rule fails because
            // the lifted comparison of nulls is false.
            var person = new Person();
            var changed = new List<string>();
            person.ErrorsChanged += (sender, e) => changed.Add(e.PropertyName);

            Assert.False(person.Validate());
            Assert.True(person.HasErrors);
            // GetErrors without a name returns the errors of the whole object.
            Assert.Equal("Name is required", person.GetErrors().Single().ErrorMessage);
            // Bindings refresh the errors of the property that ErrorsChanged names.
            Assert.Equal(new[] { nameof(Person.Name) }, changed);

            person.Name = "Anna";

            Assert.True(person.Validate());
            Assert.False(person.HasErrors);
        }

        [Fact]
        public void ANestedObjectsErrorsBecomeErrorsOfThePropertyHoldingIt()
        {
            var owner = new Person { Name = "Anna" };
            var flock = new Flock { Owner = owner };
            // The same owner assigned again, and again, is still listened to.
            flock.Owner = owner;
            flock.Owner = owner;
            Assert.False(flock.HasErrors);

            // Null trips the owner's Required rule, which the flock reports under Owner.
            owner.Name = null;

            Assert.True(flock.HasErrors);
            Assert.Equal("Name is required\n", flock[nameof(Flock.Owner)]);

            // The owner's other errors stay when those of its name change.
            owner.Start = 5;
            owner.End = 3;
            // Start 5 against End 3 adds the range error first, and fixing the name must leave
            // that error in place.
            owner.Name = "Berta";

            Assert.True(flock.HasErrors);
            Assert.Equal("Start after end\n", flock[nameof(Flock.Owner)]);

            // End 6 makes 5 > 6 false, leaving the owner with no errors at all.
            owner.End = 6;

            Assert.False(flock.HasErrors);

            // Another, valid owner doesn't keep the errors of the one it replaces.
            owner.Name = null;
            // The old owner is made invalid just before the swap, so a lingering subscription to
            // it would show up as an error on the flock.
            flock.Owner = new Person { Name = "Carl" };

            Assert.False(flock.HasErrors);
        }

        [Fact]
        public void ChangesOfItemsInANestedCollectionRefreshThePropertyHoldingIt()
        {
            var anna = new Person { Name = "Anna" };
            var herd = new Herd { Members = new ObservableCollection<Person> { anna } };
            var changed = new List<string>();
            // The handler is attached after construction, so only later changes are recorded.
            herd.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // A change to an item is expected to arrive as exactly one change of Members.
            anna.Name = "Berta";

            Assert.Equal(new[] { nameof(Herd.Members) }, changed);

            // The same collection assigned again is still listened to.
            herd.Members = herd.Members;
            var carl = new Person { Name = "Carl" };
            // Replacing an item means the new item has to be listened to from now on.
            herd.Members[0] = carl;
            // The list is cleared so that only Dora's rename counts, not notifications caused by
            // the replacement itself.
            changed.Clear();
            carl.Name = "Dora";

            Assert.Equal(new[] { nameof(Herd.Members) }, changed);
        }

        [Fact]
        public void RelayCommandRunsOnlyWhenAllowed()
        {
            var received = new List<int>();
            // The predicate and the action both see the parameter as an int.
            var command = new RelayCommand<int>(received.Add, p => p > 0);

            Assert.True(command.CanExecute(3));
            // No parameter is default(int), 0.
            Assert.False(command.CanExecute(null));
            Assert.False(command.CanExecute(-1));
            command.Execute(3);

            Assert.Equal(new[] { 3 }, received);
        }

        [Fact]
        public void ParameterlessRelayCommandRunsItsActionAndNeedsOne()
        {
            var runs = 0;
            var allowed = false;
            var command = new RelayCommand(() => runs++, () => allowed);

            Assert.False(command.CanExecute());
            allowed = true;
            command.Execute();

            Assert.Equal(1, runs);
            // A null action is rejected at construction, and the cast selects the Action overload.
            Assert.Throws<ArgumentNullException>(() => new RelayCommand((Action)null));
        }

        private class StockWizard : WizardViewModel
        {
            /// <summary>
            /// There are three steps, numbered 0 to 2, starting at 0, and the third base argument
            /// becomes the label of Next on the last step.
            /// </summary>
            public StockWizard(Action close) : base(close, null, "Finish")
            {
                StepCount = 3;
                Step = 0;
            }

            public string Error { get; set; }

            /// <summary>
            /// Base validation runs first, then any error the test has set is added, which stops
            /// the wizard from moving on.
            /// </summary>
            protected override void OnValidate()
            {
                base.OnValidate();
                if (Error != null) SetError(Error);
            }
        }

        [Fact]
        public void WizardStepsForwardValidatedAndFinishesOnTheLastStep()
        {
            var closed = 0;
            var finished = 0;
            var wizard = new StockWizard(() => closed++);
            wizard.WizardFinished += (s, e) => finished++;

            // On step 0 the previous button acts as Cancel.
            Assert.Equal(("Cancel", "Continue"), (wizard.PreviousLabel, wizard.NextLabel));

            wizard.Error = "Weight missing";
            wizard.NextCommand.Execute().Subscribe();
            // The error from OnValidate keeps the wizard on step 0 and exposes its message.
            Assert.Equal(0, wizard.Step);
            Assert.Equal("Weight missing", wizard.ValidationErrorText);

            wizard.Error = null;
            // Two clean steps move from 0 to 1 and from 1 to 2, the last of the three.
            wizard.NextCommand.Execute().Subscribe();
            wizard.NextCommand.Execute().Subscribe();
            Assert.Equal(2, wizard.Step);
            Assert.Equal(("Back", "Finish"), (wizard.PreviousLabel, wizard.NextLabel));
            Assert.False(wizard.IsValidationError);

            // Next on the last step raises WizardFinished once and calls the close action once.
            wizard.NextCommand.Execute().Subscribe();
            Assert.Equal((1, 1), (finished, closed));
        }

        [Fact]
        public void WizardBackOnTheFirstStepClosesWithoutFinishing()
        {
            var closed = 0;
            var finished = 0;
            var wizard = new StockWizard(() => closed++);
            wizard.WizardFinished += (s, e) => finished++;
            // Moves to step 1 first, so the first Back has somewhere to go.
            wizard.NextCommand.Execute().Subscribe();

            // Back from step 1 returns to step 0 without closing.
            wizard.PreviousCommand.Execute().Subscribe();
            Assert.Equal((0, 0), (wizard.Step, closed));
            // Back on step 0 acts as Cancel, closing the wizard without finishing it.
            wizard.PreviousCommand.Execute().Subscribe();

            Assert.Equal((1, 0), (closed, finished));
        }

        /// <summary>
        /// A minimal menu page with a fixed icon, no bar menu and no children.
        /// </summary>
        private class MenuPage : IMenuPage
        {
            public string Title { get; set; }
            public Uri Source { get; set; }
            public StockIcon Icon => StockIcon.Home;
            public Uri BarMenu => null;
            public IEnumerable<Uri> GetChildren() => Enumerable.Empty<Uri>();
        }

        [Fact]
        public void PageViewModelSelectsTheMenuEntryOfItsPageAndMapsACopyOfIt()
        {
            // Loopback URIs serve only as distinct page sources.
            var home = new MenuPage { Title = "Home", Source = new Uri("http://127.0.0.1/Home.xaml") };
            var sensors = new MenuPage { Title = "Sensors", Source = new Uri("http://127.0.0.1/Sensors.xaml") };
            var feedback = new MenuPage { Title = "Feedback", Source = new Uri("http://127.0.0.1/Feedback.xaml") };
            // feedback is both the one optional entry and the default detail page.
            var page = new PageViewModel(new PageModel
            {
                MainMenuItems = new[] { home, sensors },
                OptionalMenuItems = new[] { feedback },
                DefaultDetail = feedback
            });
            var changed = new List<string>();
            page.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Setting BarMenu should raise only its own change notification.
            page.BarMenu = new Uri("http://127.0.0.1/Bar.xaml");
            var item = page.Map();

            // The optional menu follows the main one in a single index range.
            Assert.Equal(2, item.SelectedMenuIndex);
            Assert.Equal(new[] { nameof(PageViewModel.BarMenu) }, changed);
            Assert.Equal(page.BarMenu, item.BarMenu);
            // The mapped item is a copy, a different object with an equal title and source.
            Assert.NotSame(feedback, item.Item);
            Assert.Equal((feedback.Title, feedback.Source), (item.Item.Title, item.Item.Source));
            Assert.Empty(item.Item.GetChildren());
        }

        // Answers each key with the culture asked for.
        private class CultureEcho : ResourceManager
        {
            /// <summary>
            /// For the key Home in German this returns Home@de-DE.
            /// </summary>
            public override string GetString(string name, CultureInfo culture) => name + "@" + culture.Name;
        }

        [Fact]
        public void TranslationSourceReadsTheResourcesInTheChosenLanguage()
        {
            // Instance is shared by every test, so the handler, the language and the resource
            // manager are all undone in finally.
            var source = TranslationSource.Instance;
            var resources = TranslationSource.ResManager;
            var changed = new List<string>();
            PropertyChangedEventHandler handler = (s, e) => changed.Add(e.PropertyName);
            source.PropertyChanged += handler;
            try
            {
                // Swapped in so that each lookup shows which culture it was made with.
                TranslationSource.ResManager = new CultureEcho();

                source.Language = Language.DeDe;

                // Language.DeDe selects the de-DE culture.
                Assert.Equal("de-DE", source.CurrentCulture.Name);
                Assert.Equal("Home@de-DE", source["Home"]);
                // An empty name refreshes every binding to the source.
                Assert.Equal(new[] { string.Empty }, changed);

                source.Language = Language.EnUs;
                Assert.Equal("Home@en-US", source["Home"]);
            }
            finally
            {
                source.PropertyChanged -= handler;
                // Restores en-US and the saved manager, leaving the singleton as the other tests
                // expect.
                source.Language = Language.EnUs;
                TranslationSource.ResManager = resources;
            }
        }
    }
}
