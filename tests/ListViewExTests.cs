/*
 * Exercises ListViewEx, a list view whose sub-items can hold controls, through a subclass that
 * exposes column clicks. Row builds an item with a name, a path and a button cell. The first test
 * checks where the button is placed and that its click raises EcClicked. The second is one long
 * sequence covering hiding and showing rows, removing, finding embedded controls, sorting by
 * column clicks, selecting and clearing, so each step depends on the rows left by the steps before
 * it.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using JaldaRel.CustomControls;
using Xunit;

namespace PstSplitter.Tests
{
    public class ListViewExTests
    {
        /// <summary>
        /// OnColumnClick is protected, so a subclass is needed to raise a column click without a
        /// real mouse click.
        /// </summary>
        private class SortableListView : ListViewEx
        {
            public void ClickColumn(int column)
            {
                OnColumnClick(new ColumnClickEventArgs(column));
            }
        }

        private static ListViewItemEx Row(SortableListView list, string name, string path)
        {
            var item = new ListViewItemEx(name);
            item.SubItems.Add(path);
            item.SubItems.Add(new Button { Text = name });
            // Items.Add hands back the typed ListViewItemEx, so callers can keep using sub-items
            // that hold controls.
            return list.Items.Add(item);
        }

        private static string[] Texts(ListView list)
        {
            return list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        private static void Pump()
        {
            for (int i = 0; i < 20; i++)
                Application.DoEvents();
        }

        [Fact]
        public void ButtonInACellSitsOverItsColumnAndRaisesEcClicked()
        {
            using (var form = new Form { Size = new Size(500, 300) })
            {
                var list = new SortableListView { View = View.Details, Dock = DockStyle.Fill };
                list.Columns.Add("Name", 100);
                list.Columns.Add("Path", 150);
                list.Columns.Add("", 30);
                form.Controls.Add(list);
                var row = Row(list, "b", "/b");
                form.Show();
                // Pumping lets the list get its handle and lay out before the button's position is
                // read.
                Pump();

                var button = (Button)list.GetEmbeddedControl(2, 0);
                var cell = row.GetBounds(ItemBoundsPortion.Entire);
                Assert.True(button.Visible);
                // 250 is the width of the two columns before the button, 100 plus 150, so the
                // button starts at its own column.
                Assert.Equal(cell.Left + 250, button.Left);
                Assert.Equal(cell.Top, button.Top);

                EcClickedEventArgs clicked = null;
                list.EcClicked += (sender, e) => clicked = e;
                button.PerformClick();
                Assert.Same(button, clicked.Sender);
                Assert.Same(row, clicked.Item);
                // Clicking a cell's button also selects the row it belongs to.
                Assert.True(row.Selected);
            }
        }

        [Fact]
        public void RowsHideShowRemoveFindAndSort()
        {
            using (var form = new Form())
            {
                var list = new SortableListView { View = View.Details };
                list.Columns.Add("Name", 100);
                list.Columns.Add("Path", 100);
                list.Columns.Add("", 30);
                form.Controls.Add(list);
                form.Show();
                var b = Row(list, "b", "/b");
                var c = Row(list, "c", "/c");
                var a = Row(list, "a", "/a");

                // A hidden row drops out of Items, and its button drops out of the list's
                // Controls.
                b.Hide();
                Assert.Equal(2, list.Items.Count);
                Assert.DoesNotContain(b.SubItems[2], list.Controls.Cast<Control>());
                list.Items.ShowAll();
                Assert.Equal(3, list.Items.Count);
                // ShowAll returns b to its earlier position 0 rather than appending it.
                Assert.Equal("b", list.Items[0].Text);
                Assert.Contains(b.SubItems[2], list.Controls.Cast<Control>());

                var button = (Button)c.SubItems[2];
                // The int overload takes a row index: row 1 is c, and row 2, which is a, holds a
                // button but no CheckBox.
                Assert.Same(button, list.FindEmbeddedControl(1, typeof(Button)));
                Assert.Null(list.FindEmbeddedControl(2, typeof(CheckBox)));
                c.Remove();
                Assert.Equal(2, list.Items.Count);
                // Removing a row disposes the controls embedded in it.
                Assert.True(button.IsDisposed);
                // The item overload returns null for a row that is no longer in the list.
                Assert.Null(list.FindEmbeddedControl(c, typeof(Button)));

                // A new column starts descending, the same column again reverses.
                list.ClickColumn(1);
                // Only b and a remain after c was removed, and descending by path puts /b first.
                Assert.Equal(new[] { "b", "a" }, Texts(list));
                list.ClickColumn(1);
                Assert.Equal(new[] { "a", "b" }, Texts(list));
                // Column 0 holds the item's own text and sorts in both orders too.
                list.ClickColumn(0);
                Assert.Equal(new[] { "b", "a" }, Texts(list));
                list.ClickColumn(0);
                Assert.Equal(new[] { "a", "b" }, Texts(list));

                a.Selected = true;
                // SelectedItem returns the selected row as the ListViewItemEx itself.
                Assert.Same(a, list.SelectedItem);

                // A text cell sorts beside button cells by the buttons' text.
                var d = new ListViewItemEx("d");
                d.SubItems.Add("/d");
                d.SubItems.Add("e");
                list.Items.Add(d);
                // d's third cell is the text e, which is compared with the buttons' texts b and a,
                // so descending gives d, b, a.
                list.ClickColumn(2);
                Assert.Equal(new[] { "d", "b", "a" }, Texts(list));

                // Two rows hidden from the same position: Show finds the second one.
                list.Items[0].Hide();
                // The first Hide takes d, which moves b up to position 0 for the second.
                list.Items[0].Hide();
                list.Items.Show(item => item.Text == "a");
                Assert.Equal(2, list.Items.Count);
                // After Show, b is the only row still hidden, so d is the row that was brought
                // back.
                Assert.Equal("b", list.Items.HiddenItems.Keys.Single().Text);

                // Clear disposes the controls of shown and hidden rows.
                list.Items.Clear();
                Assert.True(((Control)a.SubItems[2]).IsDisposed);
                Assert.True(((Control)b.SubItems[2]).IsDisposed);
                Assert.Empty(((ListView)list).Items);
            }
        }
    }
}
