/*
 * Contract for a tweened value that is fed a progress fraction and told when it has finished.
 */
namespace UnityEngine.UI.Extensions.Tweens
{
    internal interface ITweenValue
    {
        void TweenValue(float floatPercentage);
        bool ignoreTimeScale { get; }
        float duration { get; }
        bool ValidTarget();
        void Finished();
    }
}
