/*
 * Groups one or more morphemes into a word. The morphemes are copied into MorphemeList, Text is
 * their surface forms joined in order, and TextBasis is a base form built from the leading
 * morphemes. Each SetWordList overload replaces the previous contents, and the constructors route
 * through them.
 */
using System;
using System.Collections.Generic;

namespace saezuri.NLP
{
	[Serializable()]
	public class CWord
	{
		public enum WORDTYPE	//形態素の品詞
		{
			UNKNOWN = 0,        //未定義
			VERB = 1,           //動詞
			ADJECTIVE = 2,      //形容詞
			AUXILIARYVERB = 4,  //助動詞
			NOUN = 5,           //名詞
			INDEXICAL = 6,      //指示詞
			ADVERB = 7,         //副詞
			PARTICLE = 8,       //助詞
			ADNOMINAL = 9,      //連体詞
			CONJUNCTION = 10,   //接続詞
			INTERJECTION = 11,  //感動詞
			RELATIVEPRONOUN = 15, // 形式名詞
			SYMBOL = 19,        //記号
			OTHER = 20,         //その他
		};

		/// <summary>
		/// TypeString reads this array at the enum's numeric value, so entries must stay at those
		/// positions. Index 3 has no enum member, and the empty strings pad the unused values.
		/// </summary>
		private static String[] WORDTYPESTRING =
			new String[]{
				"未定義",
				"動詞",
				"形容詞",
				"判定詞",
				"助動詞",
				"名詞",
				"指示詞",
				"副詞",
				"助詞",
				"連体詞",
				"接続詞",
				"感動詞",
				"",
				"",
				"",
				"形式名詞",
				"",
				"",
				"",
				"記号",
				"その他"
			};

		public string Text { get; set; }
		public string TextBasis { get; set; }
		public WORDTYPE Type { get; set; }

		public string TypeString
		{
			get
			{
				return WORDTYPESTRING[(int)Type];
			}
		}
		public List<CMorpheme> MorphemeList { get; private set; }
		
		public CWord()
		{
			Type = WORDTYPE.UNKNOWN;
			MorphemeList = new List<CMorpheme>();
		}

		public CWord(WORDTYPE _type, CMorpheme _w1)
		{
			Type = _type;
			MorphemeList = new List<CMorpheme>();
			SetWordList( _w1);
		}
		public CWord(WORDTYPE _type,CMorpheme _w1,CMorpheme _w2)
		{
			Type = _type;
			MorphemeList = new List<CMorpheme>();
			SetWordList(_w1, _w2);
		}
		public CWord(WORDTYPE _type, CMorpheme _w1, CMorpheme _w2, CMorpheme _w3)
		{
			Type = _type;
			MorphemeList = new List<CMorpheme>();
			SetWordList(_w1, _w2, _w3);
		}
		public CWord(WORDTYPE _type,List<CMorpheme> _wList)
		{
			Type = _type;
			MorphemeList = new List<CMorpheme>();
			SetWordList(_wList);
		}

		public void SetWordList(CMorpheme _w1)
		{
			MorphemeList.Clear();
			MorphemeList.Add(_w1.Copy());
			this.Text = _w1.Text;
			this.TextBasis = _w1.Basis;
		}
		/// <summary>
		/// When the first morpheme's Pos is the verb or adjective tag, TextBasis keeps only the
		/// first base form; otherwise both base forms are joined.
		/// </summary>
		public void SetWordList(CMorpheme _w1, CMorpheme _w2)
		{
			MorphemeList.Clear();
			MorphemeList.Add(_w1.Copy());
			MorphemeList.Add(_w2.Copy());
			
			this.Text = _w1.Text + _w2.Text;

			if (_w1.Pos == "動詞" || _w1.Pos == "形容詞")
				TextBasis = _w1.Basis;
			else
				TextBasis = _w1.Basis + _w2.Basis;
		}

		public void SetWordList(CMorpheme _w1, CMorpheme _w2, CMorpheme _w3)
		{
			MorphemeList.Clear();
			MorphemeList.Add(_w1.Copy());
			MorphemeList.Add(_w2.Copy());
			MorphemeList.Add(_w3.Copy());
			this.Text = _w1.Text + _w2.Text + _w3.Text;

			// Base forms are joined up to and including the first of the first two morphemes whose
			// Pos is the verb or adjective tag; if neither matches, all three are joined.
			if (_w1.Pos == "動詞" || _w1.Pos == "形容詞")
				TextBasis = _w1.Basis;
			else if (_w2.Pos == "動詞" || _w2.Pos == "形容詞")
				TextBasis = _w1.Basis + _w2.Basis;
			else
				TextBasis = _w1.Basis + _w2.Basis + _w3.Basis;
		}

		public void SetWordList(List<CMorpheme> _wList)
		{
			MorphemeList.Clear();
			this.Text = "";
			this.TextBasis = "";

			// While first is true each base form is appended, and the first verb or adjective ends
			// that. For a noun, a verb and an auxiliary, the basis is the noun plus the verb base
			// form while Text holds all three. An empty list leaves both strings empty.
			bool first = true;
			foreach (CMorpheme m in _wList)
			{
				MorphemeList.Add(m.Copy());
				this.Text += m.Text;
				if(first)
				{
					if(m.Pos == "動詞" || m.Pos == "形容詞")
					{
						TextBasis += m.Basis;
						first = false;
					}
					else
						TextBasis += m.Basis;
				}
			}
		}
	}
}
