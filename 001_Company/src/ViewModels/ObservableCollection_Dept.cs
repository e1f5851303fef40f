using Company.DBS_Klassen;
using Company.Models;
using System.Collections.Generic;

namespace Company.ViewModels
{
    /// <summary>
    /// The branches of a window, with the deletions that are still to be saved
    /// </summary>
    public class ObservableCollection_Dept
    {
        public const string SEQUENCE = "SEQ_DEPARTMENT";
        public List<ModelDept> Items { get; } = new List<ModelDept>();
        private List<ModelDept> deleteItems = new List<ModelDept>();

        public void Delete(ModelDept item)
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
            foreach (ModelDept item in deleteItems)
            {
                Dbs_QueriesExecute.deleteModelDept(item);
            }
            deleteItems.Clear();
            foreach (ModelDept item in Items)
            {
                if (item.newAttrib)
                {
                    item.Pindex = Dbs.getSequenz(SEQUENCE);
                    Dbs_QueriesExecute.insertModelDept(item);
                }
                else if (item.modifyAttrib)
                {
                    Dbs_QueriesExecute.updateModelDept(item);
                }
                item.newAttrib = false;
                item.modifyAttrib = false;
            }
        }
    }
}
