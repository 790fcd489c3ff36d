/*
 * Tests UXTable, JsonBasedTable and ProgressBlock. Table makes a DataTable with as many unnamed
 * columns as its first row has values. Texts renders an element's children as rows separated by
 * '|', with each child's children as space-separated cells and '-' for any cell that is not a
 * Label.
 */
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace ElvaTro.UX.Tests
{
    public class TableTests : SceneTest
    {
        private static DataTable Table(params object[][] rows)
        {
            var table = new DataTable();
            foreach (var _ in rows[0]) table.Columns.Add();
            foreach (var row in rows) table.Rows.Add(row);
            return table;
        }

        private static string Texts(VisualElement element) =>
            string.Join("|", Enumerable.Range(0, element.childCount).Select(r =>
                string.Join(" ", Enumerable.Range(0, element[r].childCount).Select(c => (element[r][c] as Label)?.text ?? "-"))));

        [Fact]
        public void TableRebuildsOnlyWhenTheShapeChangesAndStopsWhenDestroyed()
        {
            var table = Child<UXTable>(Document("<VisualElement name='grid'/>"), "grid");
            Host.Step();
            var first = Table(new object[] { 1, 2, 3 }, new object[] { 4, 5, 6 });
            var disposed = false;
            first.Disposed += (_, _) => disposed = true;
            table.Set(first);
            Assert.Equal("1 2 3|4 5 6", Texts(table.visualElement));
            // Set shows the rows and then disposes the DataTable it was given.
            Assert.True(disposed);

            table.Set(Table(new object[] { 7, 8, 9 }, new object[] { "a", null, "c" }));
            // The same 2×3 shape reuses the cells, so createTableTimes stays at 1. The null cell
            // shows as empty text, which gives two spaces in "a  c".
            Assert.Equal("7 8 9|a  c", Texts(table.visualElement));
            Assert.Equal(1, table.createTableTimes);
            table.Set(Table(new object[] { "x", null }));
            Assert.Equal("x ", Texts(table.visualElement));
            // A 1×2 table is a new shape, so the table is rebuilt and the count goes to 2.
            Assert.Equal(2, table.createTableTimes);

            // Once its object is destroyed, the cancelled switch drops the table silently.
            Object.Destroy(table.gameObject);
            var late = Table(new object[] { "y" });
            late.Disposed += (_, _) => Assert.Fail("disposed");
            table.Set(late);
            Assert.Equal("x ", Texts(table.visualElement));
            // The dropped table is neither shown nor disposed, and nothing is written to the log.
            Assert.Empty(log.ToString());
        }

        [Fact]
        public void JsonTableMakesColumnsWithSpacersAndDropsInvalidJson()
        {
            // Each inner array is a row, and the element's children are columns named
            // VisualElement-0 and VisualElement-1. Column 0 holds a and c. Column 1 holds b and a
            // spacer for the second row's missing cell, shown as '-'.
            var table = (JsonBasedTable)Asset("<ElvaTro.UX.JsonBasedTable Json='[[\"a\",\"b\"],[\"c\"]]'/>").CloneTree()[0];
            Assert.Equal("VisualElement-0 VisualElement-1", string.Join(" ", Enumerable.Range(0, table.childCount).Select(i => table[i].name)));
            Assert.Equal("a c|b -", Texts(table));

            table.Json = "[[\"x\"]]";
            Assert.Equal("x", Texts(table));
            // Invalid JSON clears the table without complaint. Once AllowWarning is set, the
            // JsonException comes out of the setter instead.
            table.Json = "[[";
            Assert.Equal(0, table.childCount);
            table.AllowWarning = true;
            Assert.ThrowsAny<JsonException>(() => table.Json = "[[");
        }

        [Fact]
        public void ProgressBlockOpacitiesFollowValueAndRebuild()
        {
            var bar = (ProgressBlock)Asset("<ElvaTro.UX.ProgressBlock Value='50' Separate='5'/>").CloneTree()[0];
            // Separate sets the number of blocks (5, then 3), and each block's opacity is 1, 0.5
            // or 0 depending on Value. Changing either property redoes the blocks at once, with no
            // frame step.
            string Opacities() => string.Join(" ", Enumerable.Range(0, bar.childCount).Select(i => bar[i].style.opacity));
            Assert.Equal("1 1 1 1 0.5", Opacities());
            bar.Separate = 3;
            Assert.Equal("1 1 1", Opacities());
            bar.Value = 15;
            Assert.Equal("1 0.5 0", Opacities());
        }
    }
}
