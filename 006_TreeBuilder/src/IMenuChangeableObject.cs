using System;
using System.Collections.Generic;

namespace TreeBuilder
{
    /// <summary>
    /// An object whose menu edits its look; a snapshot taken when the menu opens is compared with
    /// the object when it closes.
    /// </summary>
    public interface IMenuChangeableObject
    {
        Dictionary<string, object> MakeSnapshot();
        void RestoreSnapshop(Dictionary<string, object> snapshot);
        bool DetectChanges(Dictionary<string, object> snapshot);

        event Action<object, MenuChangesEventArgs> MenuOpened;
        event Action<object, MenuChangesEventArgs> MenuClosed;
    }
}
