namespace UtilitiesLib.DatabaseManager
{
    // The write operations of DatabaseSession; each runs in one transaction through PerformWrites.
    public partial class DatabaseSession
    {
        /// <summary>
        /// Inserts new objects and updates ones already stored.
        /// </summary>
        public void Save(params object[] objs)
        {
            PerformWrites(obj => m_Session.SaveOrUpdate(obj), objs);
        }

        public void Delete(params object[] objs)
        {
            PerformWrites(obj => m_Session.Delete(obj), objs);
        }
    }
}
