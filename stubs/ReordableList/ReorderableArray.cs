// Stand-in for the ReordableList inspector package: the Reorderable attribute and ReorderableArray<T>, a serializable list.
using System;
using System.Collections;
using System.Collections.Generic;

namespace ReordableList
{
    /// <summary>Draws a list as reorderable in the inspector; no effect at runtime.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ReorderableAttribute : Attribute
    {
    }

    [Serializable]
    public class ReorderableArray<T> : IList<T>
    {
        [UnityEngine.SerializeField]
        private List<T> array = new List<T>();

        public int Length { get { return array.Count; } }
        public int Count { get { return array.Count; } }
        public bool IsReadOnly { get { return false; } }

        public T this[int index]
        {
            get { return array[index]; }
            set { array[index] = value; }
        }

        public void Add(T item) { array.Add(item); }
        public void Clear() { array.Clear(); }
        public bool Contains(T item) { return array.Contains(item); }
        public void CopyTo(T[] target, int index) { array.CopyTo(target, index); }
        public int IndexOf(T item) { return array.IndexOf(item); }
        public void Insert(int index, T item) { array.Insert(index, item); }
        public bool Remove(T item) { return array.Remove(item); }
        public void RemoveAt(int index) { array.RemoveAt(index); }
        public IEnumerator<T> GetEnumerator() { return array.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return array.GetEnumerator(); }
    }
}
