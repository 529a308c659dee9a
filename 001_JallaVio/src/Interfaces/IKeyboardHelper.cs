/*
 * Declares a single operation for dismissing the on-screen keyboard.
 */
namespace JallaVio.Interfaces
{
    public interface IKeyboardHelper
    {
        void HideKeyboard();
    }
}
