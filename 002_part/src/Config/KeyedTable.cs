using System.Collections.Generic;

namespace cfg
{
    /// <summary>A config row keyed by its Id.</summary>
    public class KeyedRow
    {
        public int Id;
    }

    /// <summary>A config table whose rows are looked up by Id.</summary>
    public class KeyedTable<TRow> : Table<TRow> where TRow : KeyedRow
    {
        private Dictionary<int, TRow> m_ById;

        /// <summary>The row of the id, or null.</summary>
        public TRow GetOrDefault(int id)
        {
            if (m_ById == null)
            {
                m_ById = new Dictionary<int, TRow>();
                foreach (TRow row in DataList) m_ById[row.Id] = row;
            }
            return m_ById.TryGetValue(id, out TRow found) ? found : null;
        }
    }
}
