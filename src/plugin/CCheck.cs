/*
 * Holds one finding produced by a checking plugin: the text it concerns, where it occurs as
 * start-and-length ranges, a message, details with images, correction candidates, a severity
 * level, a role and a display colour. A new instance gets its ID from its hash code, empty range,
 * correction and image lists, RoyalBlue, level NULL and Enabled true. IsEqual treats two findings
 * as the same by plugin, target text, text and first range start. DivideByRange splits a finding
 * with several ranges into one finding per range.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace saezuri.plugin
{
    public class CCheck
    {
        #region プライベートメンバ
        private string m_ID;                                                    //文章中で一意になるID

        private Color m_ForeColor;                                              //問題箇所につける色

        private POINTOUTLEVEL m_Level;                                          //指摘のレベル

        private string m_Details;                                               //詳細内容
        private List<Image> m_DetailsPic;                                       //詳細  イメージ

        private string m_Text;                                                  //指摘内容

        private string m_Message;                                               //問題の説明文

        private string m_TargetText;                                            //適用テキスト(ALLの場合は全部)
        private bool m_TargetIsALL;                                             //指定の文字列しか指摘しない場合はFalse


        //問題箇所
        public class RangePosition
        {
            private int m_Start;
            private int m_Length;

            public int Start
            {
                set { m_Start = value; }
                get { return m_Start; }
            }
            public int Length
            {
                set { m_Length = value; }
                get { return m_Length; }
            }
            /// <summary>
            /// One past the last covered position: Start 5 with Length 3 gives End 8.
            /// </summary>
            public int End
            {
                get { return Start + Length; }
            }
            private RangePosition() { }
            public RangePosition(int _start,int _len)
            {
                Start = _start;
                Length = _len;
            }
        }

        private List<RangePosition> m_TargetRange;                              //適用range

        private List<string> m_CorrectionList;                                  //訂正候補(空でも可能)

        private ROLETYPE m_Role;                                                //ルール属性

        private string m_PluginAssembly;

        private bool m_Enabled;
        #endregion

        #region 公開プロパティ
        public string ID
        {
            set { m_ID = value; }
            get { return m_ID; }
        }

        public Color ForeColor
        {
            set { m_ForeColor = value; }
            get { return m_ForeColor; }
        }
        public string ForeColorHTML
        {
            //#FFFFFF
            get {               
                // Alpha is dropped; RoyalBlue, with red 65, green 105 and blue 225, gives #4169E1.
                return String.Format("#{0:X2}{1:X2}{2:X2}", ForeColor.R, ForeColor.G, ForeColor.B);
            }
        }

        public POINTOUTLEVEL Level
        {
            set { m_Level = value; }
            get { return m_Level; }
        }

        public string Details
        {
            set { m_Details = value; }
            get { return m_Details; }
        }
        [System.Xml.Serialization.XmlIgnore]
        public List<Image> DetailsPic
        {
            set { m_DetailsPic = value; }
            get { return m_DetailsPic; }
        }
        public string Text
        {
            set { m_Text = value; }
            get { return m_Text; }
        }
        public string Message
        {
            set { m_Message = value; }
            get { return m_Message; }
        }
        /// <summary>
        /// The list is created by the constructor and cannot be replaced from outside, so callers
        /// add ranges to the existing list.
        /// </summary>
        public List<RangePosition> TargetRange
        {
            private set { m_TargetRange = value; }
            get { return m_TargetRange; }
        }
        public string TargetText
        {
            set { m_TargetText = value; }
            get { return m_TargetText; }
        }
        public bool TargetIsALL
        {
            set { m_TargetIsALL = value; }
            get { return m_TargetIsALL; }
        }
        public List<string> CorrectionList
        {
            private set { m_CorrectionList = value; }
            get { return m_CorrectionList; }
        }
        public ROLETYPE Role
        {
            set { m_Role = value; }
            get { return m_Role; }
        }
        public string PluginAssembly
        {
            set { m_PluginAssembly = value; }
            get { return m_PluginAssembly; }
        }

        public bool Enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
        #endregion

        public CCheck()
        {
            // The ID is the object's default hash code written as a decimal string.
            ID = GetHashCode().ToString();
            CorrectionList = new List<string>();
            DetailsPic = new List<System.Drawing.Image>();
            ForeColor = Color.RoyalBlue;
            Level = POINTOUTLEVEL.NULL;
            TargetRange = new List<RangePosition>();
            Enabled = true;
        }

        /// <summary>
        /// True only when plugin, target text and text match, both have at least one range, and
        /// their first ranges start at the same position. Level, Message, later ranges and
        /// corrections are not compared, and an empty range list on either side gives false.
        /// </summary>
        public bool IsEqual(CCheck _check)
        {
            if (PluginAssembly == _check.PluginAssembly &&
                TargetText == _check.TargetText &&
                Text == _check.Text &&
                TargetRange.Count != 0 && _check.TargetRange.Count != 0 &&
                TargetRange[0].Start == _check.TargetRange[0].Start)
                return true;
            else
                return false;

        }
        /// <summary>
        /// A finding with exactly one range is returned itself in a one-element list, and with zero
        /// ranges the list is empty. Otherwise each range becomes a new finding copying ID, Level,
        /// Enabled, ForeColor, TargetIsALL, TargetText and Text; Message, Details, corrections,
        /// Role and PluginAssembly keep constructor defaults.
        /// </summary>
        public List<CCheck> DivideByRange()
        {
            List<CCheck> clist = new List<CCheck>() ;
            if (TargetRange.Count == 1)
                clist.Add(this);
            else
            {
                CCheck tmpcheck = null;
                foreach (RangePosition range in TargetRange)
                {
                    tmpcheck = new CCheck();
                    // The copies share the original ID, so the split findings keep one identity.
                    tmpcheck.ID = ID;
                    tmpcheck.Level = Level;
                    tmpcheck.Enabled = Enabled;
                    tmpcheck.ForeColor = ForeColor;
                    tmpcheck.TargetIsALL = TargetIsALL;
                    tmpcheck.TargetRange.Add(range);
                    tmpcheck.TargetText = TargetText;
                    tmpcheck.Text = Text;
                    clist.Add(tmpcheck);
                }
            }
            return clist;
        }
    }
}
