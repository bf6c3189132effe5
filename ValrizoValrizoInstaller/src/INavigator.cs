/*
 * Contract for navigating to a destination named only by a string.
 */
namespace Valrizo.ValrizoInstaller
{
    internal interface INavigator
    {
        public void Navigate(string destination);
    }
}
