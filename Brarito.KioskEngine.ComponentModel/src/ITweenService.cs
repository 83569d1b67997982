namespace Brarito.KioskEngine.ComponentModel
{
    public enum TweenType
    {
        Linear
    }

    public delegate void TweenChange(float value);

    public delegate void TweenEnd();

    /// <summary>
    /// Named tweens that move a value from begin to finish over duration, reporting each step.
    /// </summary>
    public interface ITweenService
    {
        void CreateTween(string name, TweenType type, float begin, float finish, float duration, TweenChange changeHandler, TweenEnd endHandler);
        void StartTween(string name);
        void StopTween(string name);
        void RemoveTween(string name);
        void Reset();
    }
}
