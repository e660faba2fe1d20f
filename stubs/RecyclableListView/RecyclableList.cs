// Stand-in for the RecyclableListView package (RecyclableList, RecyclableListItemBase,
// IListItemPool): no scrolling and no recycling on screen; Create makes every item through the pool
// under the list, sets its Index, initialises it and reports it loaded; Clear hides them and hands
// them back to the pool they came from.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RecyclableListView
{
    public interface IListItemPool
    {
        RecyclableListItemBase CreateItem();
        void StoreItem(RecyclableListItemBase item);
    }

    public class RecyclableListItemBase : MonoBehaviour
    {
        /// <summary>Tapping it is OnClick.</summary>
        public Button select;
        [NonSerialized] bool initialised;

        public int Index { get; set; }

        /// <summary>Once per item, the first time a list loads it.</summary>
        public virtual void Init() => select.onClick.AddListener(OnClick);

        /// <summary>When the list hands the item back to its pool.</summary>
        public virtual void Clear() { }

        protected virtual void OnClick() { }

        internal void Load(int index)
        {
            Index = index;
            if (initialised) return;
            initialised = true;
            Init();
        }
    }

    public class RecyclableList : MonoBehaviour
    {
        public List<RecyclableListItemBase> itemsList { get; } = new List<RecyclableListItemBase>();
        public event Action<RecyclableListItemBase> onItemLoaded;
        IListItemPool pool;

        public void Create(int count, IListItemPool pool)
        {
            Clear();
            this.pool = pool;
            for (int i = 0; i < count; i++)
            {
                var item = pool.CreateItem();
                item.transform.SetParent(transform, false);
                item.gameObject.SetActive(true);
                item.Load(i);
                itemsList.Add(item);
                onItemLoaded?.Invoke(item);
            }
        }

        public void Clear()
        {
            foreach (var item in itemsList)
            {
                item.gameObject.SetActive(false);
                pool.StoreItem(item);
            }
            itemsList.Clear();
        }
    }
}
