using Company.DBS_Klassen;
using Company.Models;
using System.Collections.Generic;

namespace Company.ViewModels
{
    /// <summary>
    /// The employees of a window, with the deletions that are still to be saved
    /// </summary>
    public class ObservableCollection_Employee
    {
        public const string SEQUENCE = "SEQ_EMPLOYEE";
        public List<ModelEmployee> Items { get; } = new List<ModelEmployee>();
        private List<ModelEmployee> deleteItems = new List<ModelEmployee>();

        public void Delete(ModelEmployee item)
        {
            Items.Remove(item);
            if (!item.newAttrib) deleteItems.Add(item);
        }

        public int getDeleteItemsCount()
        {
            return deleteItems.Count;
        }

        /// <summary>
        /// deletes, inserts and updates in the database; afterwards nothing is left to save
        /// </summary>
        public void save2Database()
        {
            foreach (ModelEmployee item in deleteItems)
            {
                Dbs_QueriesExecute.deleteModelEmployee(item);
            }
            deleteItems.Clear();
            foreach (ModelEmployee item in Items)
            {
                if (item.newAttrib)
                {
                    item.Pindex = Dbs.getSequenz(SEQUENCE);
                    Dbs_QueriesExecute.insertModelEmployee(item);
                }
                else if (item.modifyAttrib)
                {
                    Dbs_QueriesExecute.updateModelEmployee(item);
                }
                item.newAttrib = false;
                item.modifyAttrib = false;
            }
        }
    }
}
