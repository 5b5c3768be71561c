/*
 * Contract for objects that respond to the back button through OnBackPressed.
 */
using AndroidX.Fragment.App;

public interface IBackButtonListener
{
    void OnBackPressed();
}
