/*
 * Two input modes: normal input, or entering text.
 */
namespace CellularWarfare
{
    public enum InputMode
    {
        Normal, EnteringText
    };
}
