using System;

namespace Shared.Utils
{
    /// <summary>
    /// A list of fixed capacity that exposes its backing array, so it can be handed straight to
    /// DrawUserIndexedPrimitives. Clear keeps the array.
    /// </summary>
    public class StaticList<T>
    {
        private T[] array;
        private int count;

        public StaticList(int capacity)
        {
            array = new T[capacity];
        }

        public T[] Array
        {
            get { return array; }
        }

        public int Count
        {
            get { return count; }
        }

        public T this[int i]
        {
            get { return array[i]; }
            set { array[i] = value; }
        }

        public void Add(T item)
        {
            array[count] = item;
            count++;
        }

        public void Clear()
        {
            count = 0;
        }
    }
}
