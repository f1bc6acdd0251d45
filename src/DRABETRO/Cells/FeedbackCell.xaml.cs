/*
 * Displays a text and a star count. Changing either bindable property runs one static handler that
 * calls Refresh. Refresh pushes Text into the LabelText label and FeedbackCount into the Stars
 * child, so the XAML children always show the latest property values.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DRABETRO
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedbackCell : ContentView
    {
        public static readonly BindableProperty FeedbackCountProperty =
            BindableProperty.Create("FeedbackCount", typeof (int), typeof (FeedbackCell), 0, BindingMode.TwoWay, null,
                HandleBindingPropertyChangedDelegate);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof (string), typeof (FeedbackCell), null, BindingMode.TwoWay, null,
                HandleBindingPropertyChangedDelegate);

        public int FeedbackCount
        {
            get { return (int) GetValue(FeedbackCountProperty); }
            set { SetValue(FeedbackCountProperty, value); }
        }

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private static void HandleBindingPropertyChangedDelegate(BindableObject bindable, Object oldValue, Object newValue)
        {
            ((FeedbackCell) bindable).Refresh();
        }

        public FeedbackCell()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called on every change of either property. It copies both values each time, so a change
        /// to one also reapplies the other.
        /// </summary>
        public void Refresh()
        {
            LabelText.Text = Text;
            Stars.FeedbackCount = FeedbackCount;
        }
    }
}
