namespace DRABETRO
{
	using Xamarin.Forms;

	/// <summary>
	/// Session cell view.
	/// </summary>
	public partial class SessionCellView : ContentView
	{
		/// <summary>
		/// The star command property.
		/// </summary>
		public static readonly BindableProperty FavoriteCommandProperty = Xamarin.Forms.BindableProperty.Create(
			propertyName: "FavoriteCommand",
			returnType: typeof(System.Windows.Input.ICommand),
			declaringType: typeof(SessionCellView));

		/// <summary>
		/// Initializes a new instance of the <see cref="SessionCellView"/> class.
		/// </summary>
		public SessionCellView()
		{
			// Loads the XAML-defined layout; it must run in the constructor before any named child
			// element is touched.
			InitializeComponent();
		}

		/// <summary>
		/// Gets or sets the star command.
		/// </summary>
		/// <value>The star command.</value>
		public System.Windows.Input.ICommand FavoriteCommand
		{
			get { return GetValue(SessionCellView.FavoriteCommandProperty) as Command; }
			// Stored through the bindable property so a XAML binding on FavoriteCommand can supply
			// or replace the command.
			set { SetValue(SessionCellView.FavoriteCommandProperty, value); }
		}
	}
}
