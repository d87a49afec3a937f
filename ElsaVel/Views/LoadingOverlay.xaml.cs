/*
 * A XAML-compiled content view whose constructor only builds its markup; it holds no other logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElsaVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingOverlay : ContentView
    {
        public LoadingOverlay()
        {
            InitializeComponent();
        }
    }
}
