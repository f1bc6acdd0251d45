/*
 * Builds an iOS tab bar of four tabs, each wrapping a content page in a navigation stack that
 * takes on that page's title and icon. It also shows an alert for "Error" messages carrying a
 * string from either of two view models.
 */
using DRABETRO.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DRABETRO
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class iOSRootViewPage : TabbedPage
    {
        public iOSRootViewPage()
        {
            InitializeComponent();
            Children.Add(new WrapperNavigationPage(new FeedPage()));
            Children.Add(new WrapperNavigationPage(new SessionsPage()));
            Children.Add(new WrapperNavigationPage(new FeedbackPage()));
            Children.Add(new WrapperNavigationPage(new InfoPage()));

            // Subscriptions match on sender type, so an "Error" message sent by any other type
            // raises no alert here.
            MessagingCenter.Subscribe<SessionOverviewModel, string>(this, "Error", async (sender, arg) => await DisplayAlert("Error", arg, "OK"));
            MessagingCenter.Subscribe<FeedbackViewModel, string>(this, "Error", async (sender, arg) => await DisplayAlert("Error", arg, "OK"));


        }
    }

    class WrapperNavigationPage: NavigationPage
    {
        Page root;

        public WrapperNavigationPage(Page root):base(root)
        {
            // The title and icon are copied once here, so later changes on the wrapped page don't
            // reach its tab.
            Title = root.Title;
            Icon = root.Icon;
            // The cast expects the application resource "Primary" to hold a Color.
            BarTextColor = ((Color)Application.Current.Resources["Primary"]);
        }
    }
}
