namespace Company.UserControls
{
    /// <summary>
    /// Callbacks through which a datagrid reports insert, delete and filter actions to a navigator
    /// bar.
    /// </summary>
    public interface INavigatorbar
    {
        /// <summary>
        /// Datagrid create a new Entry
        /// </summary>
        /// <param name="nr"></param>
        void setInsert(int nr);

        /// <summary>
        /// Datagrid has deleted a datarow
        /// </summary>
        /// <param name="nr"></param>
        void setDelete(int nr);

        /// <summary>
        /// Datagrid starts filter process on Datarows
        /// </summary>
        /// <param name="nr"></param>
        /// <param name="filter"></param>
        void setFilter(int nr, string filter);


    }
}
