/*
 * Turns a tabbed page's tab list and selected tab into two-way bindable properties, so the view
 * model from the app's locator can set them and observe them. Values bound from the view model
 * reach the real tab collection and selection through static change callbacks. A tab the user
 * picks flows back through the CurrentPageChanged handler. The callback for the selected tab
 * writes only when the page differs, which keeps the two directions from feeding each other.
 */
using GalaSoft.MvvmLight.Command;
using Velneria.Jukebox.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velneria.Jukebox
{
    public partial class MainPage : TabbedPage
    {
        public static readonly BindableProperty ChildrenProperty =
            BindableProperty.Create(propertyName: "Children",
                                    returnType: typeof(IEnumerable),
                                    declaringType: typeof(MainPage),
                                    defaultValue: default(IEnumerable),
                                    defaultBindingMode: BindingMode.TwoWay,
                                    propertyChanged: OnChildrenPropertyChanged);

        /// <summary>
        /// Reads return the base tab collection rather than the bound value, so the getter always
        /// reflects the pages actually shown.
        /// </summary>
        public new IEnumerable<Page> Children
        {
            get => base.Children;
            set => SetValue(ChildrenProperty, value);
        }

        public static readonly BindableProperty CurrentPageProperty =
           BindableProperty.Create(propertyName: "CurrentPage",
                                   returnType: typeof(Page),
                                   declaringType: typeof(MainPage),
                                   defaultValue: default(Page),
                                   defaultBindingMode: BindingMode.TwoWay,
                                   propertyChanged: OnCurrentTabPropertyChanged);

        public new Page CurrentPage
        {
            get => base.CurrentPage;
            set => SetValue(CurrentPageProperty, value);
        }

        public MainPage()
        {
            InitializeComponent();

            BindingContext = ((App)Application.Current).Locator.Main;

            // A user tap changes only the base selection, so copying it into the bindable property
            // lets the two-way binding update the view model.
            CurrentPageChanged += delegate (object sender, EventArgs args)
            {
                // Set the current tab for data bound purposes
                CurrentPage = ((TabbedPage)sender).CurrentPage;
            };
        }

        private static void OnChildrenPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var mainPage = (TabbedPage)bindable;

            var tabs = (IEnumerable)newValue;
            // A new binding value replaces every tab instead of merging with the old ones, and
            // each item must be a Page or the cast below throws.
            mainPage.Children.Clear();

            foreach (var tab in tabs)
            {
                mainPage.Children.Add((Page)tab);
            }
        }

        private static void OnCurrentTabPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var mainPage = (TabbedPage)bindable;
            var currentTab = (Page)newValue;
            // When the change came from the user's tap, the base page already matches, so the
            // assignment is skipped instead of setting the same page again.
            if (mainPage.CurrentPage != currentTab)
            {
                mainPage.CurrentPage = currentTab;
            }
        }
    }
}
