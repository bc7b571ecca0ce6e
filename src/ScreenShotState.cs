namespace CellularWarfare
{
    /// <summary>
    /// Three screenshot states: none, rendering and cropping.
    /// </summary>
    public enum ScreenShotState
    {
        None, Rendering, Cropping
    }
}
