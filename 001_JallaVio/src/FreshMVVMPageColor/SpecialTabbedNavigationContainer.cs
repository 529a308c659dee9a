using FreshMvvm;

namespace JallaVio.FreshMVVMPageColor
{
    /// <summary>
    /// The tab bar of the app; bar and tab colours are set by whoever builds it.
    /// </summary>
    public class SpecialTabbedNavigationContainer : FreshTabbedNavigationContainer
    {
    }
}
