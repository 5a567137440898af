using System.Collections.Generic;

namespace GarviTor.General.Comparers
{
    /// <summary>
    /// Orders indices by the values they point to in an array (ascending).
    /// </summary>
    public class UlongArrayAscendingComparer : IComparer<int>
    {
        private readonly ulong[] m_Values;

        public UlongArrayAscendingComparer(ulong[] values)
        {
            m_Values = values;
        }

        public int Compare(int x, int y)
        {
            return m_Values[x].CompareTo(m_Values[y]);
        }
    }
}
