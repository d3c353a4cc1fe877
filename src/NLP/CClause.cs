/*
 * Holds one node of a nested clause tree. Each clause owns its segments, its child clauses and the
 * segment it attaches to, plus a Frame rectangle that the view fills in during layout.
 * ContainCountUpdate must run after the tree is built and before layout, because the view sizes
 * frames from ContainCount.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace saezuri.NLP
{
	[Serializable()]
	public class CClause
	{
		#region members
		public enum CLAUSETYPE
		{
			UNKNOWN = 0,
			ADNOMINAL = 1,			//連体節
			ADVERBIAL = 2,			//副詞節
			NOMINAL_NOUN = 3,		//名詞節-形式名詞
			NOMINAL_QUERY = 4,		//名詞節-疑問
			NOMINAL_QUOTE = 5,		//名詞節-引用
			NORMAL = 9,				//通常
		};
		/// <summary>
		/// TypeString reads this array at the enum's numeric value, so position 9 must stay the
		/// NORMAL entry, and the empty strings at 6 to 8 keep it aligned.
		/// </summary>
		private static String[] CLAUSETYPESTRING =
					new String[]{
			"未定義",
			"連体節",
			"副詞節",
			"名詞節-形式名詞",
			"名詞節-疑問",
			"名詞節-引用",
			"",
			"",
			"",
			"通常"
									};

		public System.Drawing.Rectangle Frame { get; set; }
		public int ContainCount { get; private set; }
		public CClause Modify { get; set; }
		public List<CClause> ModifiedList { get; set; }
		public CLAUSETYPE Type { get; set; }
		public string TypeString
		{
			get
			{
				return CLAUSETYPESTRING[(int)Type];
			}
		}
		
		public List<CClause> ClauseList { get; private set; }
		public List<CSegment> SegmentList { get; private set; }
		public CSegment ParentSegment { get; private set; }
		/// <summary>
		/// Joins the clause's own segments and then the first word of ParentSegment, so
		/// ParentSegment must be non-null and hold at least one word; TextModified gives the same
		/// text without that word.
		/// </summary>
		public string Text
		{
			get
			{
				StringBuilder s = new StringBuilder();
				for (int i = 0; i < SegmentList.Count; i++)
				{
					s.Append(SegmentList[i].Text);
				}
				s.Append(ParentSegment.WordList[0].Text);
				return s.ToString();
			}
		}
		public string TextModified
		{
			get
			{
				StringBuilder s = new StringBuilder();
				for (int i = 0; i < SegmentList.Count; i++)
				{
					s.Append(SegmentList[i].Text);
				}
				return s.ToString();
			}
		}

		public object Tag { get; set; }
		#endregion
		public CClause(CSegment _parent)
		{
			ParentSegment = _parent;
			ClauseList = new List<CClause>();
			SegmentList = new List<CSegment>();
			Type = CLAUSETYPE.UNKNOWN;
			ModifiedList = new List<CClause>();
			Frame = new System.Drawing.Rectangle();
		}
		/// <summary>
		/// Counts clauses in the subtree, this one included, whose type is neither NORMAL nor
		/// UNKNOWN. Example: a NORMAL root with an ADNOMINAL child that holds an ADVERBIAL child
		/// gives the root 2, the ADNOMINAL 2 and the ADVERBIAL 1.
		/// </summary>
		private int _ContainCount(CClause clause)
		{
			int count = 0;

			foreach (CClause c in clause.ClauseList)
			{
				count += _ContainCount(c);
			}
			if (clause.Type != CClause.CLAUSETYPE.NORMAL && clause.Type != CClause.CLAUSETYPE.UNKNOWN)
				return ++count;
			else
				return count;

		}

		/// <summary>
		/// Recounts each node from scratch while walking down, so every clause in the tree gets its
		/// own total.
		/// </summary>
		private void _ContainCountUpdate(CClause clause)
		{
			clause.ContainCount = _ContainCount(clause);

            foreach ( CClause c in clause.ClauseList)
			{
				_ContainCountUpdate(c);
			}

		}
		public void ContainCountUpdate()
		{
			_ContainCountUpdate(this);
		}

	}
}
