// Stand-in for the ReordableList inspector package: the Reorderable attribute and ReorderableArray<T>, a serializable list.
using System;
using System.Collections.Generic;

namespace ReordableList
{
    /// <summary>Draws a list as reorderable in the inspector; no effect at runtime.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ReorderableAttribute : Attribute
    {
    }

    [Serializable]
    public class ReorderableArray<T>
    {
        [UnityEngine.SerializeField]
        private List<T> array = new List<T>();

        public int Length { get { return array.Count; } }

        public T this[int index] { get { return array[index]; } }
    }
}
