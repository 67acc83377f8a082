using System;
using GalaSoft.MvvmLight.Ioc;
using Velneria.Jukebox.Services;
using Velneria.Jukebox.ViewModels;
using Velneria.Lib.XF.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velneria.Jukebox
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Set before the main page is built, since every view takes its view model from here.
        /// </summary>
        public ViewModelLocator Locator { get; }

        public App()
        {
            InitializeComponent();

            Locator = new ViewModelLocator();

            // The theme chosen in the settings is applied again at each start; none is saved
            // until one is chosen.
            if (Enum.TryParse(SimpleIoc.Default.GetInstance<ISettingsService>().GetValue<string>("ApplicationTheme"), out OSAppTheme theme))
            {
                UserAppTheme = theme;
                SimpleIoc.Default.GetInstance<IThemeService>().SetTheme(theme);
            }

            MainPage = new MainPage();
        }

        protected override void OnSleep()
        {
            Locator.Player.OnEnteredBackground();
        }

        protected override void OnResume()
        {
            Locator.Player.OnLeavingBackground();
        }
    }
}
