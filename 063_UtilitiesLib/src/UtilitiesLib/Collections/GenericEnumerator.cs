/*
 * Walks an object array by index, starting one place before the first element; MoveNext advances
 * and reports whether the index is still in range, and Current turns a read before the first
 * MoveNext or past the end into InvalidOperationException, as IEnumerator expects.
 */
using System.Collections;

namespace UtilitiesLib.Collections
{
    /// <summary>
    /// Implements an enumerator
    /// </summary>
    public class GenericEnumerator : IEnumerator
    {
        private readonly object[] s_List;
        private int m_Position = -1;

        public GenericEnumerator(object[] list)
        {
            s_List = list;
        }

        public bool MoveNext()
        {
            m_Position++;
            return (m_Position < s_List.Length);
        }

        public void Reset()
        {
            m_Position = -1;
        }

        public object Current
        {
            get
            {
                try
                {
                    return s_List[m_Position];
                }
                catch (System.IndexOutOfRangeException)
                {
                    throw new System.InvalidOperationException();
                }
            }
        }
    }
}
