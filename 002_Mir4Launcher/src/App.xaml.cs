namespace Mir4Launcher
{
    /// <summary>
    /// Explicit values keep stored or passed engine choices stable if members are reordered.
    /// </summary>
    public enum GraphicEngine
    {
        DirectX = 0,
        Opengl = 1
    }
}
