/*
 * A view that announces a selected navigation index: OnNavigationItemSelected raises
 * NavigationItemSelected for subscribers, and does nothing when none are attached.
 */
using System;
using Xamarin.Forms;

namespace DRABETRO
{
    public class NavigationView : ContentView
    {
        public void OnNavigationItemSelected(NavigationItemSelectedEventArgs e)
        {
            NavigationItemSelected?.Invoke(this, e);
        }
        public event NavigationItemSelectedEventHandler NavigationItemSelected;
    }

    public class NavigationItemSelectedEventArgs : EventArgs
    {
        public int Index { get; set; }
    }
}
