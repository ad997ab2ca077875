using System.Collections;

namespace Assets.Scripts.Pelvavik.ApiDisk
{
    /// <summary>
    /// Each enumeration of the sequence gets its own cursor over data, from element 0. Used as an
    /// enumerator itself, index must start at -1 for the first MoveNext to land on element 0.
    /// </summary>
    [System.Serializable]
    public class IterableData<T> : IEnumerable, IEnumerator
    {
        public T[] data;
        public int index;

        public int Length
        {
            get { return data.Length; }
        }

        public T this[int key]
        {
            get { return data[key]; }
            set { data[key] = value; }
        }

        #region Implementation of IEnumerable

        public IEnumerator GetEnumerator()
        {
            return data.GetEnumerator();
        }

        #endregion

        #region Implementation of IEnumerator

        public bool MoveNext()
        {
            // Stops at the last element and rewinds to -1, so a foreach that runs to the end
            // leaves it ready for the next pass. An empty array never hits this check and steps
            // past the end.
            if (index == data.Length - 1)
            {
                Reset();
                return false;
            }

            index++;
            return true;
        }

        public void Reset()
        {
            index = -1;
        }

        public object Current
        {
            get { return data[index]; }
        }

        #endregion
    }
}
