/*
 * Shows a code as text and as a barcode image. Setting Code calls Refresh, which updates the label
 * at once and builds the image on a background task through the IBarcodeGenerator dependency
 * service.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace DRABETRO
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QRCode : ContentView
    {
        public static readonly BindableProperty CodeProperty =
            BindableProperty.Create("Code", typeof(string), typeof(QRCode), null,
            BindingMode.TwoWay, null, HandleControlPropertyChanged);

        public string Code
        {
            get { return (string)GetValue(CodeProperty); }
            set { SetValue(CodeProperty, value); }
        }

        public QRCode()
        {
            InitializeComponent();

            Refresh();
        }

        public void Refresh()
        {
            CodeLabel.Text = Code;

            // Refresh returns before the image exists. The constructor's call runs generation
            // while Code is still at its null default.
            Task.Run(() => { GenerateBarcodeAsync(); });
        }

        private void GenerateBarcodeAsync()
        {
            var barcodeImageSource = DependencyService.Get<Services.IBarcodeGenerator>().GenerateBarcode(Code);

            // The generated source is handed back to the main thread before it is assigned to
            // CodeImage.
            Device.BeginInvokeOnMainThread(() =>
            {
                CodeImage.Source = barcodeImageSource;
            });
        }

        private static void HandleControlPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as QRCode;
            control?.Refresh();
        }
    }
}
