// Stand-in for UnityEngine.UI.Extensions.ReorderableList (Unity UI Extensions): no dragging without
// a screen; a drop is OnElementDropped invoked with the indexes moved from and to.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class ReorderableList : MonoBehaviour
    {
        [Serializable]
        public struct ReorderableListEventStruct
        {
            public int FromIndex;
            public int ToIndex;
        }

        [Serializable]
        public class ReorderableListHandler : UnityEvent<ReorderableListEventStruct> { }

        public LayoutGroup ContentLayout;
        public ReorderableListHandler OnElementDropped = new ReorderableListHandler();
    }
}
