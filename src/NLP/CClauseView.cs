/*
 * Renders a CSentence into a WinForms Panel as a row of small node labels, one per segment. Each
 * segment gets an arrow curve to the segment it modifies, and clause boxes are framed and linked
 * to their parent segments. Draw and DrawImage both rebuild the labels, lay them out with
 * NodePositionSet and then size the clause frames. Painting, whether in the Paint handler or onto
 * a bitmap, reads those label positions through DisplayLine. NodeLabel is kept parallel to
 * Sentence.SegmentList, so label i belongs to segment i, and the mouse handlers turn a left-button
 * drag into scrolling.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


namespace saezuri.NLP
{
    public class CClauseView : IDisposable
    {
        #region Member

        private Panel canvas;
        public Panel Canvas
        {
            get { return canvas; }
            private set { canvas = value; }
        }

        private CSentence sentence;
        public CSentence Sentence
        {
            get { return sentence; }
            private set { sentence = value; }
        }

        private int nodeSize = 16;

        public int NodeSize
        {
            get { return nodeSize; }
            // Out-of-range sizes are clamped rather than rejected: 4 becomes 8 and 60 becomes 48.
            set
            {
                if (value < 8) nodeSize = 8;
                else if (value > 48) nodeSize = 48;
                else nodeSize = value;
            }
        }

        public Brush NodeForeColor { get; set; }

        public Color NodeColor { get; set; }

        public Color LineColor { get; set; }

        public float LineWidth { get; set; }

        public Color LineClauseColor { get; set; }

        public float LineClauseWidth { get; set; }
        public Brush ClauseForeColor { get; set; }
        
        private int SCROLLX
        {
            get
            {
                return Canvas.AutoScrollPosition.X;
            }
        }

        private int SCROLLY
        {
            get
            {
                return Canvas.AutoScrollPosition.Y;
            }
        }

        public bool EnabledDragDropMove { get; set; }
        public bool IsDrawModifyLine { get; set; }
        public bool IsDrawClauseLine { get; set; }
        public bool IsDrawClauseName { get; set; }

        private System.Collections.Generic.List<Label> NodeLabel { get; set; }

        /// <summary>
        /// mp is the mouse position at the start of a left-button drag and sp the scroll values at
        /// that moment. Point.Empty in mp means no drag is active, so a press exactly at (0,0) does
        /// not start one.
        /// </summary>
        private Point mp = Point.Empty;
        private Point sp = Point.Empty;
        
        #endregion

        private CClauseView()
        {
            EnabledDragDropMove = true;
            IsDrawModifyLine = true;
            IsDrawClauseLine = true;
            IsDrawClauseName = true;

            NodeLabel = new System.Collections.Generic.List<Label>();

            NodeForeColor = Brushes.DimGray;
            NodeColor = Color.LightBlue;
            
            LineColor = Color.Gainsboro;
            LineWidth = 0.5f;
            LineClauseColor = Color.Maroon;
            LineClauseWidth = 1.2f;
            ClauseForeColor = Brushes.RosyBrown;
        }

        /// <summary>
        /// A null panel is replaced by a new Panel, which lets the static DrawImage render without
        /// a visible control.
        /// </summary>
        public CClauseView(Panel _canvas,CSentence _sentence)
            : this()
        {
            Sentence = _sentence;
            
            this.Canvas = _canvas;
            if (Canvas == null)
                Canvas = new Panel();

            Canvas.AutoScroll = true;
            Canvas.Paint += new PaintEventHandler(canvas_Paint);
            Canvas.MouseDown += new MouseEventHandler(panel_MouseDown);
            Canvas.MouseUp += new MouseEventHandler(panel_MouseUp);
            Canvas.MouseMove += new MouseEventHandler(panel_MouseMove);            
        }

        /// <summary>
        /// Removes the labels and unhooks the four handlers; removing with a new delegate works
        /// because delegates compare by target and method. The panel itself is not disposed here.
        /// </summary>
        public void Dispose()
        {
            Canvas.Controls.Clear();
            Canvas.MouseDown -= new MouseEventHandler(panel_MouseDown);
            Canvas.MouseUp -= new MouseEventHandler(panel_MouseUp);
            Canvas.MouseMove -= new MouseEventHandler(panel_MouseMove);
            Canvas.Paint -= new PaintEventHandler(canvas_Paint);
           
            Canvas.Invalidate();
        }

        /// <summary>
        /// Places every label on one baseline and returns the point just past the last label. The
        /// baseline height is the larger of the longest ModifyLength and the tallest frame rise
        /// divided by 12, times 20, plus NodeSize. Example: with NodeSize 16, a longest
        /// ModifyLength of 3 and a largest ContainCount of 2, the frame value is 16*2*2/12 = 5, so
        /// top = 5*20+16 = 116.
        /// </summary>
        private Point NodePositionSet()
        {
            int modLength = 0;
            int i = 0;
            for (; i < Sentence.SegmentList.Count; i++)
            {
                modLength = Math.Max(modLength, Sentence.SegmentList[i].ModifyLength);
            }
            int length_maxTop = _FrameMaxTop(this.Sentence.Clause, NodeSize) / 12;
            modLength = Math.Max(length_maxTop, modLength);

            int left = 0;
            int top = modLength * 20 + NodeSize;

            //ラベルの位置を更新
            using (Graphics g = Canvas.CreateGraphics())
            {
                i = 0;
                for (; i < Sentence.SegmentList.Count; i++)
                {
                    NodeLabel[i].Top = top;
                    
                    NodeLabel[i].Left = left + NodeSize;
                    // Each next label starts NodeSize after this label's left plus its measured
                    // text width plus 8, leaving room for the segment text drawn beside the node.
                    left = NodeLabel[i].Left + (int)(g.MeasureString(Sentence.SegmentList[i].Text, Canvas.Font).Width) + 8;
                }

                // Frames are sized only after all labels are placed, because each frame reads the
                // label positions of its first and last segment.
                _FrameRebuild(this.Sentence.Clause, NodeSize, Canvas.Font, g);
            }

            return new Point(left,top);
        }

        public void Draw()
        {
            if (Sentence == null || Sentence.SegmentList.Count == 0) return;
            Canvas.Controls.Clear();
            Rebuild();
            
            Point setposEnd = NodePositionSet();
            
            Canvas.Invalidate();

            //スクロールバーを考慮して領域を拡張
            Control[] ctlList = Canvas.Controls.Find("pnlSizeManagement", false);
            if (ctlList.Length == 1)
                Canvas.Controls.Remove(ctlList[0]);

            // A 1x1 label placed past the content end makes AutoScroll extend the scrollable area
            // over the whole drawing, with NodeSize of margin to the right and three times
            // NodeSize below.
            Label pnlSize = new Label();
            pnlSize.Name = "pnlSizeManagement";
            pnlSize.Height = pnlSize.Width = 1;
            pnlSize.Left = setposEnd.X + NodeSize;
            pnlSize.Top = setposEnd.Y + NodeSize * 3;
            Canvas.Controls.Add(pnlSize);

            GC.Collect();
        }

        public Bitmap DrawImage(System.Drawing.Color _backColor)
        {
            if (Sentence == null || Sentence.SegmentList.Count == 0) return null;

            Canvas.Controls.Clear();
            Rebuild();
            
            Point setposEnd = NodePositionSet();
            
            // The bitmap uses the same margins as the scroll spacer in Draw. The caller owns it,
            // and the method returns null when there is nothing to draw.
            Bitmap img = new Bitmap(setposEnd.X + NodeSize, setposEnd.Y + NodeSize * 3);
            Graphics g = Graphics.FromImage(img);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            
            g.Clear(_backColor);

            // Frames are sized again with the bitmap's Graphics, so text widths come from the
            // surface that is actually drawn on.
            _FrameRebuild(this.Sentence.Clause, NodeSize, Canvas.Font, g);
            
            //node画像の描画

            for (int i = 0; i < Sentence.SegmentList.Count; i++)
            {
                // Labels are not painted onto the bitmap as controls, so each node image is drawn
                // at its label's place, scaled to the label's NodeSize/4 by NodeSize box.
                g.DrawImage(NodeLabel[i].Image, NodeLabel[i].Left, NodeLabel[i].Top, NodeSize / 4, NodeSize);
            }
            //依存関係の描画
            DisplayLine(g);
            
            g.Dispose();
            GC.Collect();

            return img;
        }

        //節のフレーム再構築
        private void _FrameRebuild(CClause _clause, int _nodeSize, Font _font,Graphics g)
        {
            // Sets each descendant clause's Frame from the labels of its first and last segment.
            // The frame rises nodeSize*ContainCount*2 above the labels and starts ContainCount*2
            // to the left, so a clause with more framed clauses inside rises higher. Example: with
            // NodeSize 16, ContainCount 1 and labels 16 high, y = top - 32, x = left - 2 and
            // height = 16 + 32 + 16 + 2 = 66. Every clause needs at least one segment, and each
            // segment must be in Sentence.SegmentList, or IndexOf gives -1.
            foreach (CClause c in _clause.ClauseList)
            {
                int childFrameHeight = _nodeSize * c.ContainCount * 2;

                // Width spans from the first segment's label to the end of the last segment's
                // measured text plus 5, then adds the parent clause's ContainCount*2.
                int textWidth = (int)(g.MeasureString(c.SegmentList[c.SegmentList.Count - 1].Text, _font).Width) + 5;
                int width = (NodeLabel[Sentence.SegmentList.IndexOf(c.SegmentList[c.SegmentList.Count - 1])].Left + textWidth)
                    - (NodeLabel[Sentence.SegmentList.IndexOf(c.SegmentList[0])].Left)
                    + _clause.ContainCount * 2;

                int height = NodeLabel[Sentence.SegmentList.IndexOf(c.SegmentList[0])].Bottom - (NodeLabel[Sentence.SegmentList.IndexOf(c.SegmentList[0])].Top - childFrameHeight)
                    + _nodeSize + c.ContainCount * 2;

                int x = NodeLabel[Sentence.SegmentList.IndexOf(c.SegmentList[0])].Left - c.ContainCount * 2;
                int y = NodeLabel[Sentence.SegmentList.IndexOf( c.SegmentList[0])].Top - childFrameHeight;

                c.Frame = new Rectangle(x, y, width, height);
                _FrameRebuild(c, _nodeSize, _font,g);
            }
        }

        /// <summary>
        /// Moves frames to the current label positions using the same x and y rules as the
        /// measuring overload, but keeps their width and height, so it needs no Graphics;
        /// DisplayLine calls it before drawing frames.
        /// </summary>
        private void _FrameRebuild(CClause _clause, int _nodeSize)
        {
            foreach (CClause c in _clause.ClauseList)
            {
                int childFrameHeight = _nodeSize * c.ContainCount * 2;

                int x = NodeLabel[Sentence.SegmentList.IndexOf(c.SegmentList[0])].Left - c.ContainCount * 2;
                int y = NodeLabel[Sentence.SegmentList.IndexOf(c.SegmentList[0])].Top - childFrameHeight;
                c.Frame = new Rectangle(x, y, c.Frame.Width, c.Frame.Height);


                _FrameRebuild(c, _nodeSize);
            }
        }

        /// <summary>
        /// Returns the largest nodeSize*ContainCount*2 anywhere in the tree, root included, which
        /// is how far the highest frame rises above the labels.
        /// </summary>
        private int _FrameMaxTop(CClause _clause,int _nodeSize)
        {
            int max = _nodeSize * _clause.ContainCount * 2;

            foreach (CClause c in _clause.ClauseList)
            {
                max = Math.Max(max, _FrameMaxTop(c, _nodeSize));
            }
            return max;
        }

		private void Rebuild()
		{
			if (Sentence == null || Sentence.SegmentList.Count == 0) return;

			// Old labels are taken off the canvas and disposed, with their shared bitmap, before the
			// list is rebuilt, so every segment ends up with exactly one label.
			if (NodeLabel.Count > 0) NodeLabel[0].Image.Dispose();
			foreach (Label label in NodeLabel)
			{
				Canvas.Controls.Remove(label);
				label.Dispose();
			}
			NodeLabel.Clear();
			for (int i = 0; i < Sentence.SegmentList.Count; i++)
				NodeLabel.Add(new Label());

			//ラベルを追加
			foreach (Label label in NodeLabel)
			{
				Canvas.Controls.Add(label);
			}

			//ノードラベルの画像構築
			Rectangle r = new Rectangle(1, 1, NodeSize - 2, NodeSize - 2);
			// One NodeSize square bitmap serves every label; it is filled with a vertical gradient
			// from NodeColor to dark gray, inset by one pixel.
			Bitmap img = new Bitmap(NodeSize, NodeSize);
			Graphics g = Graphics.FromImage(img);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			System.Drawing.Drawing2D.LinearGradientBrush brushNode =
					new System.Drawing.Drawing2D.LinearGradientBrush(
						r,
						NodeColor,
						Color.DarkGray,
						System.Drawing.Drawing2D.LinearGradientMode.Vertical);
			brushNode.GammaCorrection = true;
			g.FillRectangle(brushNode, r);
			brushNode.Dispose();

			g.Dispose();
			//ラベルの大きさを更新
			for (int i = 0; i < NodeLabel.Count; i++)
			{
				// Labels are a quarter of NodeSize wide and NodeSize high, and this height feeds
				// the frame height computed in _FrameRebuild.
				NodeLabel[i].Size = new Size(NodeSize / 4, NodeSize);
				NodeLabel[i].Image = img;
			}
		}

        #region イベントハンドラ
        void canvas_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                DisplayLine(e.Graphics);
            }
            catch { }
        }

        private void panel_MouseDown(object sender, MouseEventArgs e)
        {
            if (!EnabledDragDropMove) return;
            if (e.Button == MouseButtons.Left)
            {
                mp = e.Location;
                sp.X = Canvas.HorizontalScroll.Value;
                sp.Y = Canvas.VerticalScroll.Value;
            }
        }

        private void panel_MouseUp(object sender, MouseEventArgs e)
        {
            if (!EnabledDragDropMove) return;
            mp = sp = Point.Empty;
        }

        private void panel_MouseMove(object sender, MouseEventArgs e)
        {
            if (!EnabledDragDropMove) return;
            if (mp == Point.Empty || e.Button != MouseButtons.Left)
            { }
            else
            {
                try
                {
                    // Dragging left or up scrolls forward, and the lower end is clamped at 0; across,
                    // the upper end is clamped at the maximum, so the vertical update still runs.
                    if (mp.X - e.X > 0)
                        Canvas.HorizontalScroll.Value = Math.Min(sp.X + (mp.X - e.X), Canvas.HorizontalScroll.Maximum);
                    else if (mp.X - e.X < 0)
                        Canvas.HorizontalScroll.Value = Math.Max(sp.X + (mp.X - e.X), 0);

                    // Example: a drag started at (100,100) with vertical scroll 40 that reaches y
                    // 70 sets the vertical value to 40 + 30 = 70.
                    if (mp.Y - e.Y > 0)
                        Canvas.VerticalScroll.Value = sp.Y + (mp.Y - e.Y);
                    else if (mp.Y - e.Y < 0)
                        Canvas.VerticalScroll.Value = Math.Max(sp.Y + (mp.Y - e.Y), 0);

                }
                catch { }
            }
        }
        #endregion End イベントハンドラ

        #region Drawing
        /// <summary>
        /// Draws a three-point curve from the top of p1's label to the top of p2's label. The
        /// middle point sits halfway across and rises 15 pixels for each step of Index between
        /// them, so p1.Index 2 and p2.Index 5 lift it 45 pixels. The label lookup uses list
        /// position, while the rise uses each segment's Index.
        /// </summary>
        private void _phrasesDrawLine(CSegment p1, CSegment p2,Point[] points,Graphics g,Pen pen,int _nodeSize)
        {
            int start = Sentence.SegmentList.IndexOf(p1);
            int end = Sentence.SegmentList.IndexOf(p2);

            points[0].X = NodeLabel[start].Left + _nodeSize / 8;
            points[0].Y = NodeLabel[start].Top + 2;
            points[2].X = NodeLabel[end].Left + _nodeSize / 4;
            points[2].Y = NodeLabel[end].Top - 2;
            points[1].X = (points[0].X + points[2].X)/2;
            points[1].Y = points[0].Y - (p2.Index - p1.Index) * 15;

            
            g.DrawCurve(pen, points);
            
        }
        
        /// <summary>
        /// Draws a stepped connector up from the clause frame's top edge at two thirds of its
        /// width, across at bendY, then down to the top of the parent segment's label, NodeSize
        /// right of that label's left edge.
        /// </summary>
        private void _clauseDrawLine(CClause c2, Graphics g, Pen pen,int _nodeSize)
        {
            int modIndex = Sentence.SegmentList.IndexOf(c2.ParentSegment);
            
            int sx = c2.Frame.Right - c2.Frame.Width / 3;
            int sy = c2.Frame.Top;
            // The horizontal part of the connector runs at bendY, just above the frame top, and is
            // raised further by one pixel per segment between the clause start and its parent.
            int bendY = c2.Frame.Top - _nodeSize - (c2.ParentSegment.Index-c2.SegmentList[0].Index);
            int tSpan = NodeLabel[modIndex].Left + _nodeSize;
            int ty = NodeLabel[modIndex].Top;
            Point[] ps = new Point[]{
                new Point(sx, sy),
                new Point(sx,bendY),
                new Point(tSpan,bendY),
                new Point(tSpan, ty)};

            g.DrawLines(pen, ps);

        }

        private void _clauseDrawFrame(CClause _clause, Graphics g,Pen _pen, int _nodeSize, Font _font, bool _isDrawClauseName)
        {
            // Only clauses with two or more segments and a type other than NORMAL or UNKNOWN get a
            // frame, a name and a connector. Children are visited in every case, so a framed
            // clause can sit inside an unframed one.
            if (_clause.SegmentList.Count >= 2 &&
                (_clause.Type != CClause.CLAUSETYPE.NORMAL && _clause.Type != CClause.CLAUSETYPE.UNKNOWN))                   
            {
                g.DrawRectangle(_pen, _clause.Frame);
                if (_isDrawClauseName)
                {
                    // The type name is placed inside the frame's bottom-right corner by
                    // subtracting its measured size.
                    SizeF v =  g.MeasureString(_clause.TypeString, _font);
                    g.DrawString(_clause.TypeString, _font, ClauseForeColor
                        , _clause.Frame.Right - v.Width
                        , _clause.Frame.Bottom - v.Height);
                }
                _clauseDrawLine(_clause, g, _pen, _nodeSize);
            }

            foreach (CClause c in _clause.ClauseList)
            {
                _clauseDrawFrame(c, g, _pen, _nodeSize,_font, _isDrawClauseName);
            }
            
        }

        /// <summary>
        /// Draws straight onto the canvas outside the Paint event, after clearing it to the
        /// background colour.
        /// </summary>
        private void DisplayLine()
        {
            Graphics g = Canvas.CreateGraphics();
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            
            g.Clear(Canvas.BackColor);

            DisplayLine(g);
            g.Dispose();
        }

        private void DisplayLine(Graphics g)
        {
            
            //線の形の先端を設定
            Pen p = new Pen(LineColor);
            // The arrow head scales with NodeSize, for example 4 by 5 at NodeSize 16.
            p.CustomEndCap = new System.Drawing.Drawing2D.AdjustableArrowCap(NodeSize / 4, NodeSize / 3);
            p.Width = this.LineWidth;
            p.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            
            //修飾線の描画
            Point[] points = new Point[3];
            for (int i = 0; i < Sentence.SegmentList.Count; i++)
            {
                CSegment from = Sentence.SegmentList[i];

                points[0].X = NodeLabel[i].Left - NodeSize / 3;
                points[0].Y = NodeLabel[i].Top + 2;
                // Text starts NodeSize/2 + 2 to the right of a point NodeSize/3 left of the label.
                // At NodeSize 16 it begins at the label's left + 5, just past the 4-pixel label.
                g.DrawString(from.Text, Canvas.Font, NodeForeColor
                        , points[0].X + NodeSize / 2 + 2, points[0].Y);
                // The last segment never gets an arrow even if Modify is set, and segments without
                // Modify are only labelled.
                if (from.Modify == null || i == Sentence.SegmentList.Count - 1)
                {
                    continue;
                }

                if (IsDrawModifyLine)
                {
                    _phrasesDrawLine(from, from.Modify, points, g, p, NodeSize);
                }
            }
            
            if (IsDrawClauseLine)
            {
                // Frames are moved to the current labels first, then drawn with the same pen
                // switched to the clause colour and width.
                _FrameRebuild(this.Sentence.Clause, NodeSize);
                p.Width = LineClauseWidth;
                p.Color = LineClauseColor;
                _clauseDrawFrame(Sentence.Clause, g, p, NodeSize, Canvas.Font, IsDrawClauseName);
            }
            p.Dispose();

        }

        #region static compornent
        /// <summary>
        /// Renders a sentence to a bitmap through a temporary panel, whose default font sets the
        /// text size, and disposes that panel afterwards.
        /// </summary>
        public static Bitmap DrawImage(CSentence _sentence,Color _backColor)
        {
            CClauseView view = new CClauseView(null, _sentence);
            Bitmap img = view.DrawImage(_backColor);
            view.Canvas.Dispose();
            return img;
        }
       
        #endregion

        
        #endregion
    }
}
