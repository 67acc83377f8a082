// Stand-in for Android's activities and the system that starts them: Activity, the [Activity]
// attribute, the document picker behind StartActivityForResult, AppCompat and
// Plugin.CurrentActivity.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        /// <summary>
        /// The system's document picker: it reads a file path as one line from standard input
        /// (an empty line cancels) and answers with that file's Uri.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            var creates = intent.Action == Intent.ActionCreateDocument;
            Console.WriteLine(creates ? $"Save document as ({intent.GetStringExtra(Intent.ExtraTitle)}), file path:" : "Open document, file path:");
            var path = Console.ReadLine()?.Trim();
            if (string.IsNullOrEmpty(path))
            {
                OnActivityResult(requestCode, Result.Canceled, null);
                return;
            }

            path = Path.GetFullPath(path);
            if (creates && !File.Exists(path))
            {
                File.WriteAllBytes(path, new byte[0]);
            }
            OnActivityResult(requestCode, Result.Ok, new Intent(null) { Data = Net.Uri.Parse(new System.Uri(path).AbsoluteUri) });
        }
    }

    /// <summary>
    /// The system's part of a start: it creates the app's data folder and starts the activity
    /// marked MainLauncher. It also runs the app's main thread, whose looper runs the UI's work
    /// one item at a time; work awaited there comes back to it.
    /// </summary>
    public static class ActivityThread
    {
        private static readonly BlockingCollection<Action> MainLooper = new BlockingCollection<Action>();
        private static readonly Thread MainThread = StartMainThread();

        public static bool IsMainThread => Thread.CurrentThread == MainThread;

        public static void Post(Action action) => MainLooper.Add(action);

        /// <summary>
        /// Runs the work on the main thread; the task ends when the work has.
        /// </summary>
        public static Task RunOnMainThread(Func<Task> work)
        {
            var done = new TaskCompletionSource();
            Post(async () =>
            {
                try
                {
                    await work();
                    done.SetResult();
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }

        public static Activity StartMainActivity(Assembly assembly)
        {
            Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData));
            var activityType = assembly.GetTypes().Single(x => x.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)System.Activator.CreateInstance(activityType);
            RunOnMainThread(() =>
            {
                activity.PerformCreate(null);
                return Task.CompletedTask;
            }).Wait();
            return activity;
        }

        private static Thread StartMainThread()
        {
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
                foreach (var action in MainLooper.GetConsumingEnumerable())
                {
                    action();
                }
            }) { IsBackground = true, Name = "main" };
            thread.Start();
            return thread;
        }

        private class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state) => MainLooper.Add(() => callback(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }

    public static class AppCompatDelegate
    {
        public const int ModeNightFollowSystem = -1;
        public const int ModeNightNo = 1;
        public const int ModeNightYes = 2;

        public static int DefaultNightMode { get; set; } = ModeNightFollowSystem;
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Plugin.CurrentActivity
{
    public class CurrentActivity
    {
        public Android.App.Activity Activity { get; set; }

        public void Init(Android.App.Activity activity, Android.OS.Bundle bundle) => Activity = activity;
    }

    public static class CrossCurrentActivity
    {
        public static CurrentActivity Current { get; } = new CurrentActivity();
    }
}
