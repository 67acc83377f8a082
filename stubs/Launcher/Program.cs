// The Android system's part of a start: it starts the activity marked MainLauncher in the head
// and keeps the app running until interrupted.
using System.Threading;

Android.App.ActivityThread.StartMainActivity(typeof(Velneria.Jukebox.Droid.MainActivity).Assembly);
Thread.Sleep(Timeout.Infinite);
