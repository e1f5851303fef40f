/*
 * Checks the model classes without a database: how init and the property setters move the new and
 * modified flags, how deleting from a collection decides what waits for the save, how texts are
 * quoted for SQL and how a branch fills a row of an Excel block.
 */
using Company.Models;
using Xunit;

namespace Company.Tests
{
    public class ModelTests
    {
        [Fact]
        public void Objects_read_from_the_database_are_marked_changed_only_by_edits()
        {
            // getItemsFromDept sets the fields and then resets both flags, as here
            ModelDept stored = new ModelDept { Pindex = 4, City = "Bonn", Country = "D" };
            stored.newAttrib = false;
            stored.modifyAttrib = false;

            ModelDept copy = new ModelDept();
            // Copying with false takes the values but leaves the copy unmodified; the later edit
            // marks only the copy, which is a separate object.
            copy.init(stored, false);
            Assert.False(copy.modifyAttrib);
            Assert.Equal(4, copy.Pindex);

            copy.City = "Berlin";
            Assert.True(copy.modifyAttrib);
            Assert.False(stored.modifyAttrib);

            // Copying back with true marks the target modified while its new flag stays false.
            stored.init(copy, true);
            Assert.Equal("Berlin", stored.City);
            Assert.True(stored.modifyAttrib);
            Assert.False(stored.newAttrib);

            ModelEmployee empl = new ModelEmployee { Lastname = "Meier", Firstname = "Susanne" };
            // A model built in code starts out as new.
            Assert.True(empl.newAttrib);
            ModelEmployee emplCopy = new ModelEmployee();
            emplCopy.init(empl, false);
            Assert.False(emplCopy.modifyAttrib);
            Assert.Equal("Meier, Susanne", emplCopy.ToString());
        }

        [Fact]
        public void Only_deleted_rows_that_are_stored_wait_for_the_save()
        {
            ViewModels.ObservableCollection_Dept depts = new ViewModels.ObservableCollection_Dept();
            ModelDept stored = new ModelDept { Pindex = 1, City = "Bonn", Country = "D", newAttrib = false };
            ModelDept added = new ModelDept { City = "Ulm", Country = "D" };
            depts.Items.Add(stored);
            depts.Items.Add(added);

            // An item never stored is just dropped, while a stored one is counted for deletion at
            // save; both leave Items.
            depts.Delete(added);
            Assert.Equal(0, depts.getDeleteItemsCount());
            depts.Delete(stored);
            Assert.Equal(1, depts.getDeleteItemsCount());
            Assert.Empty(depts.Items);
        }

        [Fact]
        public void Quoted_texts_double_their_quotes_and_null_is_empty()
        {
            ModelEmployee empl = new ModelEmployee { Lastname = "O'Brien", City = null };
            // Each apostrophe is doubled inside the quotes, and null gives an empty quoted text.
            Assert.Equal("'O''Brien'", empl.getLastnameQuote());
            Assert.Equal("''", empl.getCityQuote());
            Assert.Equal("'D'", new ModelDept { Country = "D" }.getCountryQuote());
        }

        [Fact]
        public void Excel_rows_of_a_branch_follow_its_captions()
        {
            ModelDept dept = new ModelDept { Pindex = 7, City = "Ulm", Country = "D" };
            object[,] block = new object[2, ModelDept.CaptionItemArray.Length];
            // Row index 1 leaves row 0 for the captions; the values land in caption order.
            dept.insertinItemArray(1, block);
            Assert.Equal(new[] { "Nr", "Stadt", "Land" }, ModelDept.CaptionItemArray);
            Assert.Equal(new object[] { 7, "Ulm", "D" }, new[] { block[1, 0], block[1, 1], block[1, 2] });
        }
    }
}
