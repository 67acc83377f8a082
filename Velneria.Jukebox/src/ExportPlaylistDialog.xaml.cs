/*
 * Popup dialog that passes its cancel and primary button clicks to callbacks set by the caller,
 * and runs the primary callback only after the bound view model passes validation.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Velneria.Lib.XF;

namespace Velneria.Jukebox
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExportPlaylistDialog : PopupPage
    {
        public Action DialogCancelButtonCallback { get; set; }

        public Action DialogPrimaryButtonCallback { get; set; }

        public ExportPlaylistDialog()
        {
            InitializeComponent();
            this.CancelButton.Clicked += (object sender, EventArgs args) => { DialogCancelButtonCallback(); };
            // The BindingContext must be a ValidationViewModelBase. An invalid model makes the
            // click do nothing, so the dialog stays open.
            this.PrimaryButton.Clicked += (object sender, EventArgs args) => { if (((ValidationViewModelBase)this.BindingContext).IsValid()) { DialogPrimaryButtonCallback(); } };
        }
    }
}
