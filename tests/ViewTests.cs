/*
 * Draws CaboCha-analyzed sentences with the sentence, clause and tree views, both as bitmaps and
 * as labels placed on a Windows Forms panel. Mouse events are raised by reflection to drag nodes,
 * checking that dropping one segment on another changes the parse and that a drag after an image
 * export leaves the node where it was.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using saezuri.NLP;
using Xunit;

namespace saezuri.Tests
{
    /// <summary>
    /// The views need an X display: the test command runs under xvfb-run.
    /// </summary>
    public class ViewTests
    {
        const string Short = "本を読んだ。";
        const string Long = "私は図書館で借りた本を読んだ。";

        /// <summary>
        /// The image of a longer sentence is wider, and Draw puts one label a node and the size
        /// marker on the panel.
        /// </summary>
        static void AssertDraws(System.Func<CSentence, Bitmap> image, System.Action<Panel, CSentence> draw)
        {
            // Each call runs the sentence through the CaboCha stub, so every test here depends on
            // stubs/ being found.
            CSentence small = TestEnv.Cabocha(Short), large = TestEnv.Cabocha(Long);
            Assert.True(image(large).Width > image(small).Width);
            Panel panel = new Panel();
            draw(panel, large);
            // One label for each segment plus one for the size marker; the tree view is held to
            // the same count.
            Assert.Equal(large.SegmentList.Count + 1, panel.Controls.Count);
            Assert.Single(panel.Controls.Find("pnlSizeManagement", false));
        }

        [Fact]
        public void SentenceViewDrawsEverySegment()
        {
            AssertDraws(s => CSentenceView.DrawImage(s, Color.White), (panel, s) => new CSentenceView(panel, s).Draw());
        }

        [Fact]
        public void ClauseViewDrawsEverySegment()
        {
            AssertDraws(s => CClauseView.DrawImage(s, Color.White), (panel, s) => new CClauseView(panel, s).Draw());
        }

        [Fact]
        public void TreeViewDrawsEveryNode()
        {
            AssertDraws(s => CTreeView.DrawImage(s.Tree, Color.White), (panel, s) => new CTreeView(panel, s.Tree).Draw());
        }

        [Fact]
        public void TreeViewDrawnAgainDisposesItsOldLabelsAndSpacesByTheText()
        {
            CTree tree = TestEnv.Cabocha(Long).Tree;
            CTreeView across = new CTreeView(new Panel(), tree);
            across.Draw();
            // Holds a label from the first drawing so the second drawing can be seen to dispose of
            // it.
            Control old = across.Canvas.Controls[0];
            across.Draw();
            Assert.True(old.IsDisposed);

            // Laid out downwards, siblings stand as far apart as the widest text.
            CTreeView down = new CTreeView(new Panel(), tree) { Orientation = CTreeView.VIEWORIENTATION.VERTICAL };
            down.Draw();
            // The vertical layout's sibling spacing must equal the horizontal layout's depth
            // spacing, both following the widest text.
            Assert.Equal(across.DepthSpace, down.WidthSpace);
        }

        static void Raise(Control control, string name, int x)
        {
            // OnMouseDown, OnMouseMove and OnMouseUp are protected on Control, so they are found
            // and called by reflection; the event carries a left click at the given x and a y of
            // 2.
            typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, 2, 0) });
        }

        [Fact]
        public void DroppingASegmentOntoAnotherParsesTheSentenceAgain()
        {
            Panel panel = new Panel();
            CSentenceView view = new CSentenceView(panel, TestEnv.Cabocha(Long));
            view.Draw();
            Label[] labels = panel.Controls.OfType<Label>().Where(l => l.Name != "pnlSizeManagement").ToArray();

            // Drag the third segment's node onto the second one.
            Raise(labels[2], "OnMouseDown", 2);
            // The x offset moves the pointer from 2 pixels inside the third label to 2 pixels
            // inside the second one.
            Raise(labels[2], "OnMouseMove", labels[1].Left - labels[2].Left + 2);
            Raise(labels[2], "OnMouseUp", 2);

            // After the drop, the second segment holds the text of both joined segments, and the
            // sentence has four segments.
            Assert.Equal(4, view.Sentence.SegmentList.Count);
            Assert.Equal("図書館で借りた", view.Sentence.SegmentList[1].Text);
            // Four segment labels plus the size marker: the view redrew itself from the new parse.
            Assert.Equal(5, panel.Controls.Count);
        }

        [Fact]
        public void ANodeReleasedAfterAnImageExportSnapsBack()
        {
            Panel panel = new Panel();
            // Bar-shaped nodes of size 6 are used here, rather than the defaults, for the drag
            // below.
            CSentenceView view = new CSentenceView(panel, TestEnv.Cabocha(Long)) { Shape = CSentenceView.NODESHAPE.BAR, NodeSize = 6 };
            view.Draw();
            Assert.NotNull(view.DrawImage(Color.White));
            Label label = panel.Controls.OfType<Label>().First();
            int left = label.Left;

            Raise(label, "OnMouseDown", 2);
            // A move of only 2 pixels, then release; the label must return to its starting left
            // edge.
            Raise(label, "OnMouseMove", 4);
            Raise(label, "OnMouseUp", 2);
            Assert.Equal(left, label.Left);
        }
    }
}
