/*
 * Lays out a dependency tree's nodes on a WinForms panel as small shaded labels and draws arrows
 * between them, or renders the same layout into a bitmap. Draw and DrawImage both call Rebuild
 * first, which makes a fresh Label per node and, with AutoSpace on, resets the spacing fields from
 * measured text. NodePositionSet then places each label recursively from NodeList[0], using the
 * node's Depth and Width, and returns the extent of the content. DisplayLine paints links and
 * label text straight onto the panel surface, so it is rerun on Paint, after node drags and after
 * drag-scrolling. Mouse handlers on node labels move single nodes, and handlers on the panel
 * scroll it by dragging.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml.Serialization;
using saezuri.NLP;

namespace saezuri
{
    public class CTreeView : IDisposable
    {
        #region 公開プロパティ
        public Panel Canvas{get; private set;}											//描画キャンバス
		public CTree Tree{get; set;}													//係り受け木データ
		public NODESHAPE Shape{get; set;}												//ノード描画形状
		public int NodeSize                                                             //ノードの描画サイズ
        {
            get { return nodeSize; }
            set
            {
                // Values are clamped to the range 4 to 64, so 100 becomes 64 and 2 becomes 4; the
                // size drives the node bitmap, the arrowhead size and every layout offset.
                if (value < 4) nodeSize = 4;
                else if (value > 64) nodeSize = 64;
                else nodeSize = value;
            }
        }
        private int nodeSize = 16;

		public bool EnabledDragDrop{get; set;}                                          //ノードをドラッグ&ドロップで移動するかどうか
		public bool EnabledDragDropMove{get; set;}                                      //ドラッグで移動するかどうか
		public bool AutoSpace{get; set;}                                                //ノード間隔を自動設定するかどうか
		public PARALLELDRAW ParallelDrawMode{get; set;}                                 //親文を点線で表示するかどうか
		public VIEWORIENTATION Orientation
        {
            get { return orientation; }
            set { orientation = value; }
        }
        private VIEWORIENTATION orientation = VIEWORIENTATION.HORIZONTAL;
		public int DepthSpace
        {
            get { return depthSpace; }
            set { depthSpace = value;}
        }
		/// <summary>
		/// Distance between depth levels; with AutoSpace on, Rebuild overwrites it from measured
		/// label text on every Draw or DrawImage.
		/// </summary>
		private int depthSpace = 36;
		public int WidthSpace
        {
            get { return widthSpace; }
            set { widthSpace = value; }
        }
		/// <summary>
		/// Step between Width positions; NodePositionSet adds nodeSize to both spacings before
		/// multiplying.
		/// </summary>
		private int widthSpace = 4;

        #endregion
        #region プライベート変数
		/// <summary>
		/// The node label being dragged, set on a left-button press and cleared on release, so
		/// node_MouseMove moves a label only between those two events.
		/// </summary>
		[XmlIgnore]
		private Label dragLabel = null;
		/// <summary>
		/// Cursor position inside the dragged label at press time, subtracted while moving so the
		/// label keeps the point where it was grabbed.
		/// </summary>
		private Point drPoint = new Point();

		/// <summary>
		/// Panel-drag anchor: mp is the press location and sp the scroll values at that moment;
		/// Point.Empty in mp means no panel drag is in progress.
		/// </summary>
		private Point mp = Point.Empty; 
		private Point sp = Point.Empty;
        #endregion

        #region enum
		public enum NODESHAPE
		{
			CIRCLE,																	//円
			SQUARE																	//四角
		};
		public enum VIEWORIENTATION
		{
			VERTICAL,
			HORIZONTAL
		};
		public enum PARALLELDRAW
		{
			NORMAL,																	//係り受けのみ実線で表示
			PARALLE,																//接続詞もついでに点線で表示
			PARALLECHAIN															//点線は文の順序を表す
		}
        #endregion

        #region 構築
        private CTreeView()
        {
			AutoSpace = true;
			EnabledDragDrop = true;
			EnabledDragDropMove = true;
			Tree = null;
			Shape = NODESHAPE.CIRCLE;
			ParallelDrawMode = PARALLELDRAW.NORMAL; 
        }

		/// <summary>
		/// Attaches to the given panel, or creates a new one when null so rendering works without a
		/// caller-supplied control; the panel gets scrollbars and this view's paint and mouse
		/// handlers.
		/// </summary>
		public CTreeView(Panel _canvas, CTree _tree) : this()
		{
			Tree = _tree;
			Canvas = _canvas;
            if (Canvas == null) Canvas = new Panel();
            
			Canvas.AutoScroll = true;
			Canvas.Paint += new PaintEventHandler(canvas_Paint);
			Canvas.MouseDown += new MouseEventHandler(panel_MouseDown);
			Canvas.MouseUp += new MouseEventHandler(panel_MouseUp);
			Canvas.MouseMove += new MouseEventHandler(panel_MouseMove);
		}
        #endregion

        #region 破棄
        /// <summary>
        /// Removes the node labels and detaches the four handlers the constructor added; removal
        /// with new delegate instances works because delegates bound to the same method and target
        /// compare equal. The panel itself is not disposed.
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
        #endregion
        #region プライベートメソッド
        //キャンバスにノードを描く        
        public void Draw()
		{
			// Old labels are disposed before clearing, since Clear only detaches them; then nodes
			// are rebuilt, positioned, added to the panel, and lines drawn.
			if(Tree == null) return;
			
			for(int i = Canvas.Controls.Count - 1; i >= 0; i--) Canvas.Controls[i].Dispose();
			Canvas.Controls.Clear();
			Rebuild();
			Point sMaxPosition = NodePositionSet();
			
			for(int i=0;i<Tree.NodeList.Count;i++)
			{
				Canvas.Controls.Add(Tree.NodeList[i].Image);
			}
			DisplayLine();
			
			Control[] c = Canvas.Controls.Find("pnlSizeManagement",false);
			if(c.Length == 1) Canvas.Controls.Remove(c[0]);
			// A 1x1 label placed two node sizes past the furthest content corner gives AutoScroll
			// an extent that covers all labels and their text.
			Label lb = new Label();
			lb.Name = "pnlSizeManagement";
			lb.Height = lb.Width = 1;
			lb.Left = sMaxPosition.X + nodeSize * 2;
			lb.Top = sMaxPosition.Y + nodeSize * 2;
			
			Canvas.Controls.Add(lb);


            GC.Collect();
		}

        /// <summary>
        /// Renders into a new bitmap instead of the panel: lines and text are drawn first, then
        /// each node bitmap at its label's position; the labels are never added to the panel. The
        /// bitmap is content width plus 2*NodeSize by content height plus NodeSize, and the caller
        /// owns it. Returns null without a tree.
        /// </summary>
        public Bitmap DrawImage(Color _backColor)
        {
            if (Tree == null) return null;
            else
            {
                Canvas.Controls.Clear();
                Rebuild();
                Point sMaxPosition = NodePositionSet();
                Bitmap bmap = new Bitmap(sMaxPosition.X + NodeSize*2, sMaxPosition.Y + NodeSize);
                Graphics g = Graphics.FromImage(bmap);
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.Clear(_backColor);
                DisplayLine(g);
                for (int i = 0; i < Tree.NodeList.Count; i++)
                {
                    g.DrawImage(Tree.NodeList[i].Image.Image, Tree.NodeList[i].Image.Left, Tree.NodeList[i].Image.Top);
                }

                g.Dispose();

                GC.Collect();
                return bmap;
            }
        }

        //子供から順にノードの座標を求めて、キャンバスの広さを求める
		public Point NodePositionSet()
		{
			// NodeList[0] is the root of the walk; each spacing step includes the node size, so
			// with defaults a depth level is 36+16 = 52 px and a Width unit is 4+16 = 20 px. An
			// empty NodeList makes the indexer throw.
			return _NodePositionSet(Tree.NodeList[0],depthSpace + nodeSize,widthSpace + nodeSize);
        }

        /// <summary>
        /// Post-order walk: children are placed first and their extents merged, then this node.
        /// Horizontal layout puts depth along X and Width along Y, vertical swaps them. Example,
        /// horizontal with defaults: Depth 2 and Width 3 give Left = 2*52-52+15 = 67 and Top = 3*20
        /// = 60, so depth 1 sits at 15 px. The result is the largest right and bottom edge of label
        /// text in the subtree, measured from each label's left and top.
        /// </summary>
        private Point _NodePositionSet(CNode _parent,int _depthSize,int _widthSize)
        {
			Point vmax = Point.Empty;

			if(!_parent.Leaf)
			{
				foreach(CLink ol in _parent.OutLink)
				{
					Point v =  _NodePositionSet(ol.ToNode,_depthSize,_widthSize);
					vmax = new Point(Math.Max(v.X,vmax.X),Math.Max(v.Y,vmax.Y));
				}
            }
            #region 葉の座標
            if(orientation == VIEWORIENTATION.HORIZONTAL)
            {
                _parent.Image.Top = _parent.Width * _widthSize;
                _parent.Image.Left = _parent.Depth * _depthSize - _depthSize + 15;
            }
            else
            {
                _parent.Image.Top = _parent.Depth * _depthSize - _depthSize + 15;
                _parent.Image.Left = _parent.Width * _widthSize;
            }
            #endregion
            #region ラベル幅の計算
			Graphics g = Canvas.CreateGraphics();
            SizeF sz = g.MeasureString(_parent.Label, Canvas.Font);
            g.Dispose();
            vmax = new Point(Math.Max(_parent.Image.Left + (int)sz.Width , vmax.X), Math.Max(_parent.Image.Top + (int)sz.Height , vmax.Y));
            #endregion
			return vmax;
        }
        //すべてのノードをリビルドする
		private void Rebuild()
		{
            // One bitmap, shared by all nodes, holds a light-yellow-to-gray vertical gradient
            // inset one pixel and a black outline in the chosen shape.
            Rectangle rc = new Rectangle(1, 1, nodeSize - 2, nodeSize - 2);
            Bitmap bmap = new Bitmap(nodeSize, nodeSize);
            Graphics g = Graphics.FromImage(bmap);
            g.SmoothingMode = SmoothingMode.AntiAlias;

            LinearGradientBrush lgBrush = new LinearGradientBrush(rc, Color.LightYellow, Color.DarkGray, LinearGradientMode.Vertical);
            lgBrush.GammaCorrection = true;
			Pen penOut = new Pen(Brushes.Black, 1.6f);

			if(Shape == NODESHAPE.CIRCLE)
			{
                g.FillEllipse(lgBrush, rc);
				g.DrawEllipse(penOut, 0, 0, nodeSize-1.8f, nodeSize-1.8f);
            }
			else if(Shape == NODESHAPE.SQUARE)
			{
                g.FillRectangle(lgBrush, rc);
				g.DrawRectangle(penOut, 0, 0, nodeSize-1.8f, nodeSize-1.8f);
            }
            penOut.Dispose();
            lgBrush.Dispose();
            g.Dispose();

            #region ノードをリビルド
            // For circles each label is clipped to this ellipse, so the control paints and takes
            // mouse input only inside the circle.
            GraphicsPath hollowPath = new GraphicsPath();
			hollowPath.AddEllipse(-1,-1,nodeSize+1, nodeSize+1);
			SizeF sz;
			float szMaxWidth = 0.0f;
			float szMaxHeight = 0.0f;
            Graphics gs = Canvas.CreateGraphics();
			foreach(CNode n in Tree.NodeList)
			{
				sz = gs.MeasureString(n.Label,Canvas.Font);
                // Text extents are swapped in vertical mode so szMaxWidth always follows the depth
                // axis.
                if (orientation == VIEWORIENTATION.HORIZONTAL)
                {
                    szMaxWidth = Math.Max(szMaxWidth, sz.Width);
                    szMaxHeight = Math.Max(szMaxHeight, sz.Height);
                }
                else
                {
                    szMaxWidth = Math.Max(szMaxWidth, sz.Height);
                    szMaxHeight = Math.Max(szMaxHeight, sz.Width);
                }

				// Every call creates new Labels, replacing the ones held by the nodes from an
				// earlier call.
				n.Image = new Label();
				n.Image.Size = new Size(nodeSize, nodeSize);
				n.Image.Image = bmap;

				if(Shape == NODESHAPE.CIRCLE)
				{
					n.Image.Region = new Region(hollowPath);
				}
				// Drag handlers are attached only if EnabledDragDrop is true at rebuild time;
				// changing the flag later takes effect on the next Draw.
				if(EnabledDragDrop)
				{
					n.Image.MouseDown += new MouseEventHandler(node_MouseDown);
					n.Image.MouseMove += new MouseEventHandler(node_MouseMove);
					n.Image.MouseUp += new MouseEventHandler(node_MouseUp);
				}
			}
			gs.Dispose();
			hollowPath.Dispose();

			if(AutoSpace)
			{
                if (orientation == VIEWORIENTATION.HORIZONTAL)
                {
                    // Rounds to the nearest pixel and halves the cross-axis value; for example, a
                    // widest label of 40.3 px and a tallest of 12.6 px give depthSpace 40 and
                    // widthSpace 13/2 = 6.
                    depthSpace = (int)(szMaxWidth + 0.5);
                    widthSpace = ((int)(szMaxHeight + 0.5)) / 2;
                }
                else
                {
                    // szMaxWidth holds the text height here and szMaxHeight the text width.
                    depthSpace = ((int)(szMaxWidth + 0.5)) / 2;
                    widthSpace = (int)(szMaxHeight + 0.5);
                }
            }
            #endregion
        }
        #endregion

        #region イベントハンドラ
		/// <summary>
		/// Lines and text live on the panel surface, not in child controls, so each paint must draw
		/// them again.
		/// </summary>
		void canvas_Paint(object sender, PaintEventArgs e)
		{
			DisplayLine();
		}
		void node_MouseDown(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				// Only the left button starts a node drag; the sender is the node label that was
				// pressed.
				dragLabel = (Label)sender;
				drPoint.X = e.X;		//MouseDownイベントが起きた時のコントロール内のX座標
				drPoint.Y = e.Y;		//MouseDownイベントが起きた時のコントロール内のY座標
			}
		}
		void node_MouseUp(object sender, MouseEventArgs e)
		{
			if(dragLabel == null) return;
			// A label dropped above or left of the origin is pulled back to 0 and the lines
			// redrawn to match.
			if(dragLabel.Top < 0)
			{
				dragLabel.Top = 0;
				DisplayLine();
			}
			if(dragLabel.Left < 0)
			{
				dragLabel.Left = 0;
				DisplayLine();
			}
			dragLabel = null;
		}
		void node_MouseMove(object sender, MouseEventArgs e)
		{
			if(dragLabel != null)
			{
				// Mouse coordinates are relative to the label under the cursor, so its position
				// plus cursor minus grip offset gives the new corner; label at 100, grip 5 and
				// cursor at 8 move it to 103.
				dragLabel.Left = ((Label)sender).Left + e.X - drPoint.X;
				dragLabel.Top = ((Label)sender).Top + e.Y - drPoint.Y;
			}

		
		}
		void panel_MouseDown(object sender, MouseEventArgs e)
		{
			if(!EnabledDragDropMove) return;
			
			if(e.Button == MouseButtons.Left)
			{
				// Later moves are measured from this press point and these scroll values, not from
				// the previous move event.
				mp = e.Location;
				sp.X = Canvas.HorizontalScroll.Value;
				sp.Y = Canvas.VerticalScroll.Value;
			}
		}
		void panel_MouseUp(object sender, MouseEventArgs e)
		{
			if(!EnabledDragDropMove) return;
			
			// Clearing the anchor makes moves without a new press do nothing; the lines are
			// redrawn at the final scroll offset.
			mp = sp = Point.Empty;
            DisplayLine();
		}
		void panel_MouseMove(object sender, MouseEventArgs e)
		{
			if(!EnabledDragDropMove) return;

			// Scrolls only while the left button is held after a press on the panel.
			if(mp == Point.Empty || e.Button != MouseButtons.Left) return;
			else
            {
                try
                {
                    // Content moves with the mouse: dragging left 30 px raises HorizontalScroll by
                    // 30. Values are clamped to 0 and, across, to Maximum, so the vertical update
                    // still runs.
                    if (mp.X - e.X > 0) Canvas.HorizontalScroll.Value = Math.Min(sp.X + (mp.X - e.X), Canvas.HorizontalScroll.Maximum);
                    else if (mp.X - e.X < 0) Canvas.HorizontalScroll.Value = Math.Max(sp.X + (mp.X - e.X), 0);

                    if (mp.Y - e.Y > 0) Canvas.VerticalScroll.Value = sp.Y + (mp.Y - e.Y);
                    else if (mp.Y - e.Y < 0) Canvas.VerticalScroll.Value = Math.Max(sp.Y + (mp.Y - e.Y), 0);
                }
                catch { }
            }
		}
		#endregion
        #region 線の描画
        /// <summary>
        /// Draws from the centre of n1 to the rim of n2: the end point is pulled back along the
        /// line by half a node size so the arrowhead meets the node's edge. Example with nodeSize
        /// 16 and n2's centre 100 px right of n1: vx = -100, len = 100, and x2 moves 8 px toward
        /// n1. Coinciding centres are skipped, which avoids dividing by a zero length.
        /// </summary>
        private void _nodesDrawLine(CNode n1, CNode n2, Graphics g,Pen pen)
        {
            if (n1.Image == null || n2.Image == null) return;
            int x1 = n1.Image.Left + nodeSize / 2;
            int y1 = n1.Image.Top + nodeSize / 2;
            int x2 = n2.Image.Left + nodeSize / 2;
            int y2 = n2.Image.Top + nodeSize / 2;
            if (x1 == x2 && y1 == y2) return;
            double len = Math.Sqrt(Math.Pow(x1 - x2, 2) + Math.Pow(y1 - y2, 2));
            int vx = x1 - x2;
            int vy = y1 - y2;
            x2 = x2 + Convert.ToInt32(nodeSize / 2 * vx / len);
            y2 = y2 + Convert.ToInt32(nodeSize / 2 * vy / len);
            g.DrawLine(pen, x1, y1, x2, y2);
        }

        private void DisplayLine()
        {
            // Clears the whole panel surface before drawing, so earlier lines and text disappear;
            // node labels are child controls and stay.
            Graphics graf = Canvas.CreateGraphics();
            graf.Clear(Canvas.BackColor);
            graf.SmoothingMode = SmoothingMode.AntiAlias;
            DisplayLine(graf);
            graf.Dispose();
        }
        /// <summary>
        /// In modes other than NORMAL, a link whose target segment has ModifyType PARATAXIS is
        /// dotted and all others are solid. The NORMAL test comes first, so in NORMAL mode NodeRaw
        /// is never read as a CSegment.
        /// </summary>
        private void DisplayLine(Graphics g)
        {
            Pen cpen = new Pen(Color.Gray);
            cpen.CustomEndCap = new AdjustableArrowCap(nodeSize / 4, nodeSize / 3);
            cpen.Width = 1.8f;
            cpen.DashStyle = DashStyle.Solid;

            for (int i = 0; i < Tree.LinkList.Count; i++)
            {
                if (ParallelDrawMode == PARALLELDRAW.NORMAL ||
                    (Tree.LinkList[i].ToNode.NodeRaw as saezuri.NLP.CSegment).ModifyType != saezuri.NLP.DependencyTYPE.PARATAXIS)
                {
                    cpen.Width = 1.8f;
                    cpen.DashStyle = DashStyle.Solid;
                }
                else
                {
                    cpen.Width = 1.8f;
                    cpen.DashStyle = DashStyle.Dot;
                }
                _nodesDrawLine(Tree.LinkList[i].FromNode, Tree.LinkList[i].ToNode, g, cpen);
            }

            // PARALLECHAIN adds thin dash-dot-dot lines for BehindLinkList, drawn over the
            // dependency lines.
            if (ParallelDrawMode == PARALLELDRAW.PARALLECHAIN)
            {
                cpen.Width = 0.5f;
                cpen.DashStyle = DashStyle.DashDotDot;
                foreach (CLink backlink in Tree.BehindLinkList)
                    _nodesDrawLine(backlink.FromNode, backlink.ToNode, g, cpen);

            }
            foreach (CNode n in Tree.NodeList)
            {
                // Text goes right of each node and 5 px above its top, after all lines, so it lies
                // over them.
                g.DrawString(n.Label, Canvas.Font, Brushes.Navy, n.Image.Left + nodeSize + 1, n.Image.Top - 5);

            }
            cpen.Dispose();
        }

        #endregion
        /// <summary>
        /// Renders a tree without a visible control: a temporary view on a newly created panel
        /// produces the bitmap, and that panel is disposed afterwards.
        /// </summary>
        public static Bitmap DrawImage(CTree _tree,Color _backColor)
        {
            CTreeView treeView = new CTreeView(null, _tree);
            Bitmap bmap = treeView.DrawImage(_backColor);
            treeView.Canvas.Dispose();
            return bmap;
        }
    }//class
}//namespace
