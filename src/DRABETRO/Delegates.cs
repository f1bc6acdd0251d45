/*
 * Declares the handler signature for navigation-item-selected events, taking
 * NavigationItemSelectedEventArgs.
 */
namespace DRABETRO
{
    public delegate void NavigationItemSelectedEventHandler(object sender, NavigationItemSelectedEventArgs e);
}
