using System.Collections.Generic;

namespace GarviTor.General.Comparers
{
    /// <summary>
    /// Orders indices by the values they point to in an array (ascending).
    /// </summary>
    public class DoubleArrayAscendingComparer : IComparer<int>
    {
        private readonly double[] m_Values;

        public DoubleArrayAscendingComparer(double[] values)
        {
            m_Values = values;
        }

        public int Compare(int x, int y)
        {
            return m_Values[x].CompareTo(m_Values[y]);
        }
    }
}
