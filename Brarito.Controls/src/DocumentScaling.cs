namespace Brarito.Controls
{
    public enum DocumentScaling
    {
        Default,
        FitWidth,
        FitHeight
    }
}
