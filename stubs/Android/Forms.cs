// Stand-in for the Xamarin.Forms Android renderer's part: Forms.Init sets the platform services,
// and FormsAppCompatActivity.LoadApplication starts the app, enables its pages and sends the main
// page Appearing. Nothing is drawn; alerts are printed with their buttons and answered by one line
// from standard input ("y" takes the accept button).
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Activity activity, Bundle bundle)
        {
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }

        private class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        private class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !ActivityThread.IsMainThread;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always Light here, whereas the Android platform takes the theme from the device's
            /// night mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => ActivityThread.Post(action);

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            /// <summary>
            /// Every named size gives 14 here, for any element, unlike the platform, which gives a
            /// different size for Micro, Small, Medium and Large.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                // The callback runs on the main thread, as long as it answers true.
                Task.Run(async () =>
                {
                    var repeat = true;
                    while (repeat)
                    {
                        await Task.Delay(interval);
                        await ActivityThread.RunOnMainThread(() =>
                        {
                            repeat = callback();
                            return Task.CompletedTask;
                        });
                    }
                });
            }

            /// <summary>
            /// These throw here, while the platform's services implement them, for example by
            /// computing the MD5 hash or opening the Uri.
            /// </summary>
            public Ticker CreateTicker() => throw new NotSupportedException();
            public string GetHash(string input) => throw new NotSupportedException();
            public string GetMD5Hash(string input) => throw new NotSupportedException();
            public Color GetNamedColor(string name) => throw new NotSupportedException();
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            public void QuitApplication() => throw new NotSupportedException();
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        private Application _application;

        public void LoadApplication(Application application)
        {
            _application = application;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlert);

            typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(application.MainPage, true);
            application.SendStart();
            application.MainPage.SendAppearing();
        }

        private void OnAlert(Page page, AlertArguments arguments)
        {
            // Only the running app's activity answers.
            if (Application.Current != _application)
            {
                return;
            }

            Console.WriteLine($"Alert: {arguments.Title}{System.Environment.NewLine}{arguments.Message}");
            Console.WriteLine(arguments.Accept == null ? $"[{arguments.Cancel}]" : $"[y: {arguments.Accept}] [{arguments.Cancel}]");
            var answer = Console.ReadLine();
            arguments.SetResult(arguments.Accept != null && answer?.Trim().ToLowerInvariant() == "y");
        }
    }
}
