/*
 * Declares one method, OnExecutingAction, taking no parameters and returning nothing.
 */
namespace TreeBuilder
{
    public interface ITreeChangeSource
    {
        void OnExecutingAction();
    }
}
