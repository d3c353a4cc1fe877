/*
 * Draws a parsed sentence as a row of node labels on a scrollable WinForms panel, with one
 * dependency arrow from each segment to the segment it modifies and each segment's text beside its
 * node. Draw, or DrawImage for a bitmap, calls Rebuild to create one Label per segment and then
 * NodePositionSet to lay them out left to right; the arrows and text are painted straight onto the
 * panel surface by DisplayLineAndText on every Paint and after mouse actions. Dropping a dragged
 * node runs nodeResetPosition, which reads the new left-to-right order and, if the order changed
 * or two nodes were dropped together, sends CaboCha-style input for re-analysis and redraws the
 * result. Dragging on the empty panel scrolls it instead. NodeLabel[i] must always correspond to
 * Sentence.SegmentList[i].
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace saezuri.NLP
{
	public class CSentenceView :
		IDisposable
	{
		#region 定数

		/// <summary>
		/// ノードの図形
		/// </summary>
		public enum NODESHAPE
		{
			/// <summary>
			/// 円形
			/// </summary>
			CIRCLE,
			/// <summary>
			/// 四角
			/// </summary>
			SQUARE,
			/// <summary>
			/// 短形
			/// </summary>
			BAR,
			/// <summary>
			/// なし
			/// </summary>
			NONE,
		};
		
		/// <summary>
		/// 並列構造の処理のしかた
		/// </summary>
		public enum PARALLELDRAW
		{
			/// <summary>
			/// 通常描画
			/// </summary>
			NORMAL,
			/// <summary>
			/// 係り受け関係を優先して表示
			/// </summary>
			PARALLE,
			/// <summary>
			/// 並列関係を優先して表示
			/// </summary>
			PARALLECHAIN,
		};
		#endregion

		#region フィールド
		/// <summary>
		/// 描画先
		/// </summary>
		public Panel Canvas { get; private set; }
		/// <summary>
		/// 描画文
		/// </summary>
		public CSentence Sentence { get; private set; }

		/// <summary>
		/// ノードの図形
		/// </summary>
		public NODESHAPE Shape { get; set; }

		/// <summary>
		/// ノードのサイズ
		/// </summary>
		public int NodeSize 
		{
			get
			{
				return nodeSize;
			}
			set
			{
				// Out-of-range sizes are clamped, not rejected: 100 becomes 64 and 2 becomes 4.
				if ( value < 4 )
					nodeSize = 4;
				else if ( value > 64 )
					nodeSize = 64;
				else
					nodeSize = value;
			}
		}

		private int nodeSize = 16;
		/// <summary>
		/// ノードの文字色
		/// </summary>
		public Brush NodeForeColor { get; set; }
		/// <summary>
		/// ノードの背景色
		/// </summary>
		public Color NodeColor { get; set; }
		/// <summary>
		/// ノード間の線の色
		/// </summary>
		public Color LineColor { get; set; }
		/// <summary>
		/// ノード間の線の太さ
		/// </summary>
		public float LineWidth { get; set; }
		/// <summary>
		/// ノード間の線を曲線とするかどうか
		/// </summary>
		public bool IsLineCurve { get; set; }
		/// <summary>
		/// ドラッグアンドドロップによる部分構成位置の移動を受け付けるか
		/// </summary>
		public bool EnabledDragDrop { get; set; }
		/// <summary>
		/// ドラッグアンドドロップによるMDI上への移動を受け付けるか
		/// </summary>
		public bool EnabledDragDropMove { get; set; }

		/// <summary>
		/// 並列構造のCabocha解釈をより反映した描画とするかどうか
		/// </summary>
		public PARALLELDRAW ParallelDrawMode { get; set; }

		[XmlIgnore]
		private Label dragLabel = null;
		/// <summary>
		/// Horizontal grab offset inside the dragged node label, recorded on mouse down.
		/// </summary>
		private Point drPoint = new Point();

		/// <summary>
		/// Mouse position at the panel press; Point.Empty means no panel drag is in progress, so a
		/// press exactly at (0,0) is treated the same way.
		/// </summary>
		private Point mp = Point.Empty;
		/// <summary>
		/// Horizontal and vertical scroll values at the moment of the panel press, the base that
		/// drag distances are added to.
		/// </summary>
		private Point sp = Point.Empty;

		/// <summary>
		/// 部分構成の移動から構成された文
		/// </summary>
        public string PreviewSentence { get; private set; }

		/// <summary>
		/// 部分構成の移動から構成された文をプレビュー出力するか
		/// </summary>
		public bool PreviewVisible { get; set; }

		private int SCROLLX
		{
			get
			{
				// AutoScrollPosition is zero or negative once scrolled, so adding it converts a
				// content coordinate into the client coordinate that child controls use.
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
		/// <summary>
		/// One label per segment, in segment order; every label shares the single bitmap built in
		/// Rebuild.
		/// </summary>
		private List<Label> NodeLabel { get; set; }
		#endregion
		
		#region コンストラクタ
		/// <summary>
		/// Sets the drawing defaults that both the public constructor and the static DrawImage
		/// start from.
		/// </summary>
		private CSentenceView()
		{
			Shape = NODESHAPE.CIRCLE;
			EnabledDragDrop = true;
			EnabledDragDropMove = true;
			PreviewVisible = true;
			ParallelDrawMode = PARALLELDRAW.NORMAL;

			NodeLabel = new List<Label>();
			NodeForeColor = Brushes.Black;
			NodeColor = Color.RoyalBlue;
			LineColor = Color.Gray;
			LineWidth = 1.8f;
			IsLineCurve = true;
		}

		/// <summary>
		/// CSentenceView
		/// </summary>
		/// <param name="_canvas">描画先</param>
		/// <param name="_sentence">描画文章</param>
		public CSentenceView(Panel _canvas, CSentence _sentence) : this()
		{
			Sentence = _sentence;
			// The preview text starts as the parsed text, so nodeResetPosition can tell a
			// reordering by comparing against it; _sentence must not be null, as its Text is read
			// here.
			PreviewSentence = _sentence.Text;

			Canvas = _canvas;
			// A null canvas gets an off-screen Panel, which is how the static DrawImage renders
			// without a visible control.
			if ( Canvas == null )
				Canvas = new Panel();

			Canvas.AutoScroll = true;

			Canvas.Paint += canvas_Paint;
			Canvas.MouseDown += panel_MouseDown;
			Canvas.MouseUp += panel_MouseUp;
			Canvas.MouseMove += panel_MouseMove;
		}
		#endregion

		#region Dispose
		/// <summary>
		/// 破棄
		/// </summary>
		public void Dispose()
		{
			// Removes every node label and the size marker, unhooks the panel handlers and
			// repaints the panel; the panel itself stays alive and is not disposed.
			Canvas.Controls.Clear();

			Canvas.MouseDown -= panel_MouseDown;
			Canvas.MouseUp -= panel_MouseUp;
			Canvas.MouseMove -= panel_MouseMove;
			Canvas.Paint -= canvas_Paint;
			Canvas.Invalidate();
		}
		#endregion

		#region 共通描画関係
		/// <summary>
		/// ラベルのノード位置を設定
		/// </summary>
		private Point NodePositionSet()
		{
			int modLength = 0;
			for ( int i = 0; i < Sentence.SegmentList.Count; i++ )
			{
				modLength = Math.Max(modLength,Sentence.SegmentList[i].ModifyLength);
			}

			int left = 0;
			// Rows sit low enough for the tallest arc: with a largest ModifyLength of 3 and
			// nodeSize 16, every label's Top is 76.
			int bottom = modLength * 20 + nodeSize;
			using ( Graphics g = Canvas.CreateGraphics() )
			{
				for ( int i = 0; i < Sentence.SegmentList.Count; i++ )
				{
					NodeLabel[i].Top = bottom;
					NodeLabel[i].Left = left + nodeSize;

					// Each node starts nodeSize past the previous cursor, and the cursor then
					// moves past the measured text plus 8 px: a 40 px text on a label at 16 moves
					// the cursor to 64, so the next label sits at 80.
					left = NodeLabel[i].Left + (int)g.MeasureString(Sentence.SegmentList[i].Text,Canvas.Font).Width + 8;
				}
			}
			// Returns the right edge after the last text and the shared Top of the row, which
			// callers use to size the scroll area or the bitmap.
			return new Point(left, bottom);
		}

		/// <summary>
		/// 解析情報をもとに、ラベルを元に描画します。
		/// </summary>
		public void Draw()
		{
			if ( Sentence == null || Sentence.SegmentList.Count == 0 )
				return;

			Canvas.Controls.Clear();

			Rebuild();
			Point maxPosition = NodePositionSet();

			Control[] lbl = Canvas.Controls.Find("pnlSizeManagement",false);
			if ( lbl.Length == 1 )
				Canvas.Controls.Remove(lbl[0]);

			//最大サイズ
			Label pnlSizeManagement = new Label();
			// A 1x1 label placed beyond the far corner of the diagram, so the panel's AutoScroll
			// extent covers the full width and arc height.
			pnlSizeManagement.Name = "pnlSizeManagement";
			pnlSizeManagement.Height = pnlSizeManagement.Width = 1;
			pnlSizeManagement.Left = maxPosition.X + nodeSize;
			pnlSizeManagement.Top = maxPosition.Y + nodeSize * 2;
			Canvas.Controls.Add(pnlSizeManagement);

			GC.Collect();
		}

		/// <summary>
		/// 解析情報をもとに、ImageObjectを作成し返却します。
		/// </summary>
		public Bitmap DrawImage(Color _backColor)
		{
			if ( Sentence == null || Sentence.SegmentList.Count == 0 )
				return null;

			Canvas.Controls.Clear();

			Rebuild();
			Point maxPosition = NodePositionSet();

			// The bitmap is sized like the scroll extent in Draw: the row's right edge plus
			// NodeSize, and its Top plus two node heights below.
			Bitmap viewbitmap = new Bitmap(maxPosition.X + NodeSize,maxPosition.Y + NodeSize * 2);

			Graphics g = Graphics.FromImage(viewbitmap);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

			g.Clear(_backColor);
			for ( int i = 0; i < Sentence.SegmentList.Count; i++ )
			{
				// Node images are copied at the labels' positions, since labels are controls and
				// are not drawn into the bitmap by themselves.
				g.DrawImage(NodeLabel[i].Image,NodeLabel[i].Left,NodeLabel[i].Top);
			}
			DisplayLine(g);
			DisplayText(g);
			g.Dispose();

			GC.Collect();

			return viewbitmap;
		}

		private void Rebuild()
		{
			if ( Sentence == null || Sentence.SegmentList.Count == 0 )
				return;

			// Old labels are removed from the canvas and disposed, with their shared bitmap and
			// regions, before new ones are created, so repeated draws do not pile up controls.
			if ( NodeLabel.Count > 0 )
				NodeLabel[0].Image.Dispose();
			foreach ( Label lbl in NodeLabel )
			{
				Canvas.Controls.Remove(lbl);
				lbl.Dispose();
				if ( lbl.Region != null )
					lbl.Region.Dispose();
			}
			NodeLabel.Clear();

			for ( int i = 0; i < Sentence.SegmentList.Count; i++ )
				NodeLabel.Add(new Label());

			foreach ( Label lbl in NodeLabel )
			{
				Canvas.Controls.Add(lbl);
			}
			Rectangle rect = new Rectangle();
			Bitmap viewbitmap = null;
			// Circle and square nodes use a NodeSize square; bar and NONE use a bitmap a third as
			// wide, while their labels are set to half the width further down.
			if ( Shape == NODESHAPE.CIRCLE || Shape == NODESHAPE.SQUARE )
			{
				rect = new Rectangle(1, 1, NodeSize - 2, NodeSize - 2);
				viewbitmap = new Bitmap(NodeSize, NodeSize);
			}
			if ( Shape == NODESHAPE.BAR || Shape == NODESHAPE.NONE)
			{
				rect = new Rectangle(1, 1, Math.Max(NodeSize / 3 - 2, 1), NodeSize - 2);
				viewbitmap = new Bitmap(NodeSize / 3, NodeSize);
			}

			Graphics g = Graphics.FromImage(viewbitmap);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			LinearGradientBrush lgBrush = new LinearGradientBrush(rect,
				NodeColor, Color.DarkGray, LinearGradientMode.Vertical);
			lgBrush.GammaCorrection = true;

			Pen penOut = new Pen(Brushes.Black, 1.6f);
			// NONE matches none of these branches, so its bitmap stays blank and only arrows and
			// text show.
			if ( Shape == NODESHAPE.CIRCLE )
			{
				g.FillEllipse(lgBrush, rect);
				g.DrawEllipse(penOut, 0, 0, NodeSize - 1.8f, NodeSize - 1.8f);
			}
			else if ( Shape == NODESHAPE.SQUARE )
			{
				g.FillRectangle(lgBrush, rect);
				g.DrawRectangle(penOut, 0, 0, NodeSize - 1.8f, NodeSize - 1.8f);
			}
			else if ( Shape == NODESHAPE.BAR )
			{
				g.FillRectangle(lgBrush, rect);
				g.DrawRectangle(penOut, 0, 0, NodeSize / 3 - 1.8f, NodeSize - 1.8f);
			}
			penOut.Dispose();
			lgBrush.Dispose();
			g.Dispose();

			GraphicsPath rg = new GraphicsPath();
			// For circle nodes this ellipse is used as the label region, clipping the label to a
			// round shape so its corners do not cover lines underneath.
			rg.AddEllipse(-1,-1,NodeSize + 1,NodeSize + 1);

			for ( int i = 0; i < NodeLabel.Count; i++ )
			{
				if ( Shape == NODESHAPE.CIRCLE || Shape == NODESHAPE.SQUARE )
					NodeLabel[i].Size = new Size(NodeSize, NodeSize);
				if ( Shape == NODESHAPE.BAR || Shape == NODESHAPE.NONE )
					NodeLabel[i].Size = new Size(NodeSize / 2, NodeSize);

				// Every label gets the same Bitmap instance, which is why only NodeLabel[0].Image
				// is disposed before rebuilding.
				NodeLabel[i].Image = viewbitmap;

				if ( Shape == NODESHAPE.CIRCLE )
				{
					NodeLabel[i].Region = new Region(rg);
				}
			}
			rg.Dispose();

			for ( int i = 0; i < Sentence.SegmentList.Count; i++ )
			{
				// EnabledDragDrop is read only here, so changing it takes effect on the next Draw.
				if ( EnabledDragDrop )
				{
					NodeLabel[i].MouseDown += node_MouseDown;
					NodeLabel[i].MouseMove += node_MouseMove;
					NodeLabel[i].MouseUp += node_MouseUp;
				}
			}
		}

		private void canvas_Paint(object sender, PaintEventArgs e)
		{
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			//線表示
			try
			{
				// Lines and text are not controls, so they must be repainted on every Paint;
				// exceptions during this painting are ignored.
				DisplayLineAndText();
			}
			catch
			{
			}
		}
		#endregion

		#region ドラッグアンドドロップ操作を行う
		private void node_MouseDown(object sender, MouseEventArgs e)
		{
			if ( e.Button == MouseButtons.Left )
			{
				dragLabel = (Label)sender;
				// e.X is relative to the node label, so this is where inside the node it was
				// grabbed.
				drPoint.X = e.X;
			}
		}
		private void node_MouseUp(object sender, MouseEventArgs e)
		{
			dragLabel = null;
			// Any button release ends the drag and re-reads the left-to-right order of the nodes.
			nodeResetPosition();
		}
		private void node_MouseMove(object sender, MouseEventArgs e)
		{
			if ( dragLabel != null )
			{
				// Only Left changes, so nodes move horizontally: the label's Left plus the
				// cursor's movement since the press keeps the grab point under the cursor.
				dragLabel.Left = ((Label)sender).Left + e.X - drPoint.X;
			}
		}

		private void panel_MouseDown(object sender, MouseEventArgs e)
		{
			if ( !EnabledDragDropMove )
				return;

			if ( e.Button == MouseButtons.Left )
			{
				mp = e.Location;
				sp.X = Canvas.HorizontalScroll.Value;
				sp.Y = Canvas.VerticalScroll.Value;
			}
		}
		private void panel_MouseUp(object sender, MouseEventArgs e)
		{
			if ( !EnabledDragDropMove )
				return;

			// After a scroll, the painted lines are redrawn to match the labels' new client
			// positions.
			mp = sp = Point.Empty;
			DisplayLineAndText();
		}
		private void panel_MouseMove(object sender, MouseEventArgs e)
		{
			if ( !EnabledDragDropMove )
				return;

			if ( mp == Point.Empty || e.Button != MouseButtons.Left )
				return;

			try
			{
				// Dragging left scrolls right; a negative target is clamped to 0, and across the
				// upper end to the maximum, so the vertical update still runs.
				if ( mp.X - e.X > 0 )
					Canvas.HorizontalScroll.Value = Math.Min(sp.X + ( mp.X - e.X ), Canvas.HorizontalScroll.Maximum);
				else if ( mp.X - e.X < 0 )
					Canvas.HorizontalScroll.Value = Math.Max(sp.X + ( mp.X - e.X ), 0);

				// Dragging upward scrolls down, mirroring the horizontal rule above.
				if ( mp.Y - e.Y > 0 )
					Canvas.VerticalScroll.Value = sp.Y + ( mp.Y - e.Y );
				else if ( mp.Y - e.Y < 0 )
					Canvas.VerticalScroll.Value = Math.Max(sp.Y + ( mp.Y - e.Y ), 0);
			}
			catch
			{
				//高速にマウスを移動させるとScroll.Valueを越えた値となり例外が発生する
				//仕方ないのでとりあえず握りつぶす
			}
		}

		private void nodeResetPosition()
		{
			if ( Canvas == null )
				return;

			// Without the analyser nothing is reordered, so a dropped node simply stays where it
			// was released.
			if ( !CCabocha.Enabled )
				return;

			StringBuilder sb = new StringBuilder();
			Dictionary<int, int> newIndex = new Dictionary<int, int>();

			for ( int i = 0; i < Sentence.SegmentList.Count; i++ )
			{
				// Maps each segment index to its label's current Left so that segments can be
				// ordered by where they were dropped.
				newIndex.Add(i, NodeLabel[i].Left);
			}

			List<KeyValuePair<int, int>> sorted = CUtility.SortByValue(newIndex, true);

			// Starts far below any real Left, so the first node in order can never count as
			// dropped onto a neighbour.
			int lastPosition = -1073741824;

			for ( int i = 0; i < sorted.Count; i++ )
			{
				KeyValuePair<int, int> p = sorted[i];
				sb.Append(Sentence.SegmentList[p.Key].Text);

				// A node whose Left is within 30% of nodeSize of the previous node's Left (under
				// 4.8 px for 16) counts as dropped onto it; their segments are merged and
				// everything is re-analysed.
				if ( Math.Abs(lastPosition - NodeLabel[p.Key].Left) < nodeSize * 0.3 )
				{
					StringBuilder cabocha = new StringBuilder();

					for ( int j = 0; j < i; j++ )
					{
						// Each chunk line carries the chunk's new index and a -1 link, leaving the
						// analyser to work out dependencies again, while each morpheme line
						// repeats its stored features.
						cabocha.AppendFormat("* {0} -1O\r\n", j);
						foreach ( CMorpheme m in Sentence.SegmentList[sorted[j].Key].MorphemeList )
						{
							cabocha.AppendFormat(
												 "{0}\t{1},{2},{3},{4},{5},{6},{7},{8},{9}\tO\r\n",
												 m.Text,
												 m.Pos,
												 m.Pos1,
												 m.Pos2,
												 m.Pos3,
												 m.InflectedType,
												 m.InflectedForms,
												 m.Basis,
												 m.Read,
												 m.Pronunciation
												);
						}
					}

					// The dropped node's morphemes get no chunk line of their own, so they join
					// the chunk of the node just before it in order.
					foreach ( CMorpheme m in Sentence.SegmentList[sorted[i].Key].MorphemeList )
					{
						cabocha.AppendFormat(
												"{0}\t{1},{2},{3},{4},{5},{6},{7},{8},{9}\tO\r\n",
												m.Text,
												m.Pos,
												m.Pos1,
												m.Pos2,
												m.Pos3,
												m.InflectedType,
												m.InflectedForms,
												m.Basis,
												m.Read,
												m.Pronunciation
											);
					}

					for ( int j = i + 1; j < sorted.Count; j++ )
					{
						// Later chunks are numbered j - 1 because the merge left one chunk fewer.
						cabocha.AppendFormat("* {0} -1O\r\n", j - 1);
						foreach ( CMorpheme m in Sentence.SegmentList[sorted[j].Key].MorphemeList )
						{
							cabocha.AppendFormat(
												 "{0}\t{1},{2},{3},{4},{5},{6},{7},{8},{9}\tO\r\n",
												 m.Text,
												 m.Pos,
												 m.Pos1,
												 m.Pos2,
												 m.Pos3,
												 m.InflectedType,
												 m.InflectedForms,
												 m.Basis,
												 m.Read,
												 m.Pronunciation
												);
						}
						sb.Append(Sentence.SegmentList[sorted[j].Key].Text);
					}

					cabocha.Append("EOS\r\n");

					PreviewSentence = sb.ToString();
					CCabocha cc = new CCabocha();
					if ( cc.ReAnalyze(PreviewSentence, cabocha.ToString()) )
					{
						CSentence np = new CSentence(PreviewSentence);
						if ( np.ConvertTo(cc.ResultText) )
						{
							// Only when both re-analysis and conversion succeed is the sentence
							// replaced and redrawn; otherwise the labels keep their dropped
							// positions, though PreviewSentence already shows the new order.
							Sentence = np;
							Draw();
						}
					}
					return;
				}
				lastPosition = NodeLabel[p.Key].Left;
			}

			// A reordering is detected only by the joined text changing, so moves that give the
			// same text fall through to the snap-back branch below.
			if ( PreviewSentence != sb.ToString() )
			{
				StringBuilder cabocha = new StringBuilder();

				// Every segment becomes its own chunk in its new order, with its morphemes
				// unchanged.
				for ( int j = 0; j < sorted.Count; j++ )
				{
					cabocha.AppendFormat("* {0} -1O\r\n", j);
					foreach ( CMorpheme m in Sentence.SegmentList[sorted[j].Key].MorphemeList )
					{
						cabocha.AppendFormat(
											 "{0}\t{1},{2},{3},{4},{5},{6},{7},{8},{9}\tO\r\n",
											 m.Text,
											 m.Pos,
											 m.Pos1,
											 m.Pos2,
											 m.Pos3,
											 m.InflectedType,
											 m.InflectedForms,
											 m.Basis,
											 m.Read,
											 m.Pronunciation
												);
					}
				}
				cabocha.Append("EOS\r\n");

				PreviewSentence = sb.ToString();
				CCabocha cc = new CCabocha();
				if ( cc.ReAnalyze(PreviewSentence, cabocha.ToString()) )
				{
					CSentence np = new CSentence(PreviewSentence);
					if ( np.ConvertTo(cc.ResultText) )
					{
						Sentence = np;
						Draw();
					}
				}
				return;
			}
			else
			{
				int modLength = 0;
				for ( int i = 0; i < Sentence.SegmentList.Count; i++ )
				{
					modLength = Math.Max(modLength, Sentence.SegmentList[i].ModifyLength);
				}

				// Order unchanged: the labels are snapped back into the row using
				// NodePositionSet's spacing, with the scroll offset added because labels use
				// client coordinates.
				int left = SCROLLX;
				using ( Graphics g = Canvas.CreateGraphics() )
				{
					foreach ( KeyValuePair<int, int> p in sorted )
					{
						NodeLabel[p.Key].Top = modLength * 20 + nodeSize + SCROLLY;
						NodeLabel[p.Key].Left = left + nodeSize;

						left = NodeLabel[p.Key].Left + (int)g.MeasureString(Sentence.SegmentList[p.Key].Text, Canvas.Font).Width + 8;
					}
				}
				// Moving the size marker added by Draw, when there is one (DrawImage clears it),
				// keeps the scrollable extent in step with the re-laid width.
				foreach ( Control marker in Canvas.Controls.Find("pnlSizeManagement", false) )
					marker.Left = left + nodeSize;
				DisplayLineAndText();
			}
		}
		#endregion

		#region 係り受け線とテキストを描画する
		private void _phrasesDrawLineCurve(CSegment p1, CSegment p2, Point[] points, Graphics g, Pen pen)
		{
			// Positions in the list locate the labels, while the arc height below comes from the
			// segments' Index values.
			int c = Sentence.SegmentList.IndexOf(p1);
			int p = Sentence.SegmentList.IndexOf(p2);

			// The arrow's x offset into the node: with NodeSize 16, this is 8 for circle and
			// square, 16 for NONE and 2 for bar.
			int offset = NodeSize / 2;

			if ( Shape == NODESHAPE.NONE )
				offset *= 2;
			else if ( Shape == NODESHAPE.BAR )
				offset = offset / 3;

			points[0].X = NodeLabel[c].Left + offset;
			points[0].Y = NodeLabel[c].Top - 1;

			points[2].X = NodeLabel[p].Left + offset;
			points[2].Y = NodeLabel[p].Top - 2;

			points[1].X = ( points[0].X + points[2].X ) / 2;
			// The middle point of the curve rises 15 px for each step of Index distance, so a
			// segment modifying one three steps away arcs 45 px above the row.
			points[1].Y = points[0].Y - ( p2.Index - p1.Index ) * 15;

			g.DrawCurve(pen, points);
		}
		private void _phrasesDrawLine(CSegment p1, CSegment p2, Point[] points, Graphics g, Pen pen)
		{
			int c = Sentence.SegmentList.IndexOf(p1);
			int p = Sentence.SegmentList.IndexOf(p2);
			int offset = NodeSize / 2;

			if ( Shape == NODESHAPE.NONE )
				offset *= 2;
			else if ( Shape == NODESHAPE.BAR )
				offset = offset / 3;

			// The two ends are moved 3 px apart, toward each other, so that lines starting and
			// ending at the same node do not overlap.
			points[0].X = NodeLabel[c].Left + offset + 3;
			points[0].Y = NodeLabel[c].Top - 1;

			points[3].X = NodeLabel[p].Left + offset - 3;
			points[3].Y = NodeLabel[p].Top - 2;

			points[1].X = points[0].X;
			// The four points form a square bracket, up from the source, across at a height set by
			// the Index distance, and down to the target.
			points[1].Y = points[0].Y - ( p2.Index - p1.Index ) * 15;

			points[2].X = points[3].X;
			points[2].Y = points[0].Y - ( p2.Index - p1.Index ) * 15;

			g.DrawLines(pen, points);
		}

		private void DisplayLineAndText()
		{
			// Painting goes through a fresh Graphics for the panel, which is why the panel is
			// first cleared to its back colour before lines and text are redrawn.
			Graphics g = Canvas.CreateGraphics();
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			g.Clear(Canvas.BackColor);
			DisplayLine(g);
			DisplayText(g);
			g.Dispose();
		}

		private void DisplayLine(Graphics g)
		{
			Pen mainPen = new Pen(LineColor);
			// Arrowhead scales with the nodes: NodeSize 16 gives an arrow cap 4 wide and 5 high.
			mainPen.CustomEndCap = new AdjustableArrowCap(NodeSize / 4, NodeSize / 3);

			Point[] points;
			if ( IsLineCurve )
				points = new Point[3];
			else
				points = new Point[4];

			for ( int i = 0; i < Sentence.SegmentList.Count; i++ )
			{
				CSegment s = Sentence.SegmentList[i];
				// Segments with no modified segment, and the last segment, get no arrow.
				if ( s.Modify == null || i == Sentence.SegmentList.Count - 1 )
					continue;

				// Parataxis links are dotted only when a parallel mode is selected; in NORMAL mode
				// they look like every other dependency.
				if ( ParallelDrawMode == PARALLELDRAW.NORMAL || s.ModifyType != DependencyTYPE.PARATAXIS )
				{
					mainPen.Width = LineWidth;
					mainPen.DashStyle = DashStyle.Solid;
				}
				else
				{
					mainPen.Width = LineWidth;
					mainPen.DashStyle = DashStyle.Dot;
				}
				
				if ( IsLineCurve )
					_phrasesDrawLineCurve(s, s.Modify, points, g, mainPen);
				else
					_phrasesDrawLine(s, s.Modify, points, g, mainPen);

				// Chain mode adds thin dash-dot-dot lines to each segment in ParallelDependList;
				// both branches above set Width and DashStyle, so these settings do not carry
				// over.
				if ( ParallelDrawMode == PARALLELDRAW.PARALLECHAIN )
				{
					mainPen.Width = 0.5f;
					mainPen.DashStyle = DashStyle.DashDotDot;
					foreach ( CSegment o in s.ParallelDependList )
					{
						if ( IsLineCurve )
							_phrasesDrawLineCurve(s, o, points, g, mainPen);
						else
							_phrasesDrawLine(s, o, points, g, mainPen);
					}
				}
			}
			mainPen.Dispose();
		}

		private void DisplayText(Graphics g)
		{
			if ( PreviewVisible )
				g.DrawString(string.Format("{0}", PreviewSentence), Canvas.Font, NodeForeColor, Canvas.DisplayRectangle);

			int offset = NodeSize / 2;
			if ( Shape == NODESHAPE.BAR || Shape == NODESHAPE.NONE )
				offset = offset / 2;

			for ( int i = 0; i < Sentence.SegmentList.Count; i++ )
			{
				CSegment p = Sentence.SegmentList[i];

				int left = NodeLabel[i].Left + offset;
				int top = NodeLabel[i].Top + 2;

				// Text starts two offsets plus 2 px right of the label: 18 px for a 16 px circle,
				// or 10 px for a bar, where the offset is halved.
				g.DrawString(p.Text, Canvas.Font, NodeForeColor, left + offset + 2, top);
			}
		}
		#endregion

		#region スタティックメソッド
		/// <summary>
		/// CSentenceを描画したBitmapを返します。
		/// </summary>
		/// <param name="_sentence">文章</param>
		/// <param name="_backColor">描画時の背景色</param>
		public static Bitmap DrawImage(CSentence _sentence, Color _backColor)
		{
			// Renders on an off-screen panel with bar nodes, curved lines and no preview line,
			// then disposes that panel once the bitmap is made.
			CSentenceView view = new CSentenceView(null, _sentence)
			{
				Shape = NODESHAPE.BAR,
				IsLineCurve = true,
				PreviewVisible = false,
			};
			Bitmap image = view.DrawImage(_backColor);
			view.Canvas.Dispose();
			return image;
		}
		#endregion
	}
}
