/*
 * A content view whose Progress and Status bindable properties are copied onto the ProgressBar and
 * Label declared in its XAML, each through a static change callback that casts the bindable back
 * to this view. It starts hidden, and the code here never makes it visible again, so the caller
 * has to set IsVisible.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velneria.Lib.XF
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgressBarView : ContentView
    {
        /// <summary>
        /// Defaults to 0 and flows one way from the source; the callback passes each new value to
        /// the bar without any clamping.
        /// </summary>
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(
            "Progress",
            typeof(double),
            typeof(ProgressBarView),
            default(double),
            BindingMode.OneWay,
            null,
            OnProgressPropertyChanged);

        public static readonly BindableProperty StatusProperty = BindableProperty.Create(
            "Status",
            typeof(string),
            typeof(ProgressBarView),
            string.Empty,
            BindingMode.OneWay,
            null,
            OnStatusPropertyChanged);

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public string Status
        {
            get => (string)GetValue(StatusProperty);
            set => SetValue(StatusProperty, value);
        }

        public ProgressBarView()
        {
            InitializeComponent();

            // Change callbacks run only when a value differs from the current one, so the children
            // are reset here to match the defaults before any binding arrives.
            IsVisible = false;
            ProgressBar.Progress = 0.0;
            Label.Text = null;
        }

        private static void OnProgressPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var progressBarView = (ProgressBarView)bindable;

            progressBarView.ProgressBar.Progress = (double)newValue;
        }

        private static void OnStatusPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var progressBarView = (ProgressBarView)bindable;

            progressBarView.Label.Text = (string)newValue;
        }
    }
}
