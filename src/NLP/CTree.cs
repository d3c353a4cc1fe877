/*
 * A general tree of CNode objects joined by directed CLink edges, each of which can carry an
 * untyped payload that is read back with a cast. CTree keeps the root as the first entry of its
 * flat node list, beside separate link lists. RebuildTree calls InitializePosition on that first
 * node, which makes four recursive passes over OutLink: leaf counts, subtree node counts, depth,
 * and a horizontal position. The links must form an acyclic graph, because none of the passes
 * tracks visited nodes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace saezuri.NLP
{
    /// <summary>
    /// ノード（ルートからリーフへ）
    /// </summary>
    [Serializable]
    public class CNode
    {
        /// <summary>
        /// Raw payload. Node&lt;T&gt;() throws on a type mismatch, and also on null when T is
        /// a value type.
        /// </summary>
        object node;

        public T Node<T>()
        {
            return (T)node;
        }
        public void Node(object _node)
        {
            node = _node;
        }

        /// <summary>
        /// A null payload gives a null type rather than throwing.
        /// </summary>
        public System.Type NodeType
        {
            get
            {
                return node != null ? node.GetType() : null;
            }
        }

        /// <summary>
        /// Exposes the payload object itself, which FindNode compares by reference.
        /// </summary>
        internal object NodeRaw
        {
            get { return node; }
            set { node = value; }
        }


        public string Label
        {
            get { return label; }
            set { label = value; }
        }

        public List<CLink> OutLink
        {
            get { return outLink; }
        }

        public List<CLink> InLink
        {
            get { return inLink; }
        }


        public int Depth
        {
            get { return depth; }
        }       

        public int Width
        {
            get { return width; }
        }
        

        /// <summary>
        /// 最終ノードか（リーフなのか）
        /// </summary>
        public bool Leaf
        {
            // Decided only by outgoing links; a node with no InLink but some OutLink is not a
            // leaf.
            get { return outLink.Count == 0; }
        }

        /// <summary>
        /// Both counts start at 1 and are correct only after InitializePosition has run on an
        /// ancestor.
        /// </summary>
        public int LeafNum
        {
            get { return leafNum; }
        }

        public int NodeNum
        { 
            get { return nodeNum; }
        }
        

        /// <summary>
        /// タグ
        /// </summary>
        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        /// <summary>
        /// イメージ
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Label Image
        {
            get { return image; }
            set { image = value; }
        }

        /// <summary>
        /// 表示名
        /// </summary>
        private string label = "";

        /// <summary>
        /// リンク
        /// </summary>
        private List<CLink> outLink = new List<CLink>();

        /// <summary>
        /// リンク
        /// </summary>
        private List<CLink> inLink = new List<CLink>();

        /// <summary>
        /// 深さ
        /// </summary>
		private int depth = 0;

        /// <summary>
        /// 横幅
        /// </summary>
        private int width = 0;

        /// <summary>
        /// 葉の数
        /// </summary>
        private int leafNum = 1;

        /// <summary>
        /// ノードの数
        /// </summary>
        private int nodeNum = 1;

        /// <summary>
        /// ユーザー定義
        /// </summary>
        private object tag = null;

        /// <summary>
        /// ラベル
        /// </summary>
        private Label image = null;

        private CNode() { }
                
        /// <summary>
        /// 
        /// </summary>
        /// <param name="_node"></param>
        public CNode(object _node)
        {
            this.node = _node;
        }

        /// <summary>
        /// ツリーを作り直すとき
        /// </summary>
        internal void InitializePosition()
        {
            // The four passes are independent and each walks the whole subtree. Depth starts at 1
            // for this node, and leaf positions start at x = 1.
            setLeafNum();
            setNodeNum();
            traceDepth(1);
            traceWidth(1);
        }

        /// <summary>
        /// 横位置を決める
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        private int traceWidth(int x)
        {
            // Leaves take positions two apart in visit order, and the return value is the next
            // free slot. For example, a root with leaves A, B and C gives A=1, B=3, C=5 and
            // returns 7.
            if (this.Leaf) { this.width = x; return x+2; }

            int ret = x;
            int total_width = 0;
            foreach (CLink l in outLink)
            {
                ret = l.ToNode.traceWidth(ret);
                total_width += l.ToNode.width;
            }

            // An inner node sits at the integer mean of its children's positions, not of all its
            // leaves. For example, with a child at 2 (from leaves 1 and 3) and a leaf at 5, the
            // parent gets (2+5)/2 = 3.
            this.width = total_width / outLink.Count;

            return ret;
        }

        /// <summary>
        /// 深さを作って
        /// </summary>
        /// <param name="_depth"></param>
        private void traceDepth(int _depth)
        {
            // Each child gets its parent's depth plus one. A node reached along several paths
            // keeps the depth from the last visit.
            this.depth = _depth;
            foreach (CLink l in outLink)
            {
                if (!this.Leaf)
                {
                    l.ToNode.traceDepth(this.depth + 1);
                }
            }
        }

        /// <summary>
        /// 葉の数分
        /// </summary>
        /// <returns></returns>
        private int setLeafNum()
        {
            // A leaf returns 1 and keeps its default leafNum of 1; an inner node stores and
            // returns the sum from its children, such as 3 for a root with three leaves.
            int c = 0;
            if (this.Leaf) c = 1;
            else
            {
                foreach (CLink l in outLink) c += l.ToNode.setLeafNum();
                this.leafNum = c;
            }

            return c;
        }

        private int setNodeNum()
        {
            // Counts this node plus all descendants. A node shared by two parents is counted once
            // for each path.
            int c = 1;
            foreach (CLink l in outLink) c += l.ToNode.setNodeNum();
            this.nodeNum = c;
            return c;
        }
    }




    /// <summary>
    /// リンクデータ
    /// </summary>
    [Serializable]
    public class CLink
    {

        /// <summary>
        /// Untyped edge payload; Link&lt;T&gt;() casts it and throws on a mismatch.
        /// </summary>
        object link;

        private CLink() { }

        public CLink(CNode _from, CNode _to)
        {
            this.fromNode = _from;
            this.toNode = _to;
        }
        public CLink(object _link, CNode _from, CNode _to)
        {
            this.link = _link;
            this.fromNode = _from;
            this.toNode = _to;
        }

        public T Link<T>()
        {
            return (T)link;
        }
        public void Link(object _link)
        {
            link = _link;
        }

        public System.Type LinkType
        {
            get
            {
                return link != null ? link.GetType() : null;
            }
        }
        
        public CNode FromNode
        {
            get { return fromNode; }
            set { fromNode = value; }
        }
        private CNode fromNode;

        public CNode ToNode
        {
            get { return toNode; }
            set { toNode = value; }
        }
        private CNode toNode;

        public object Tag
        {
            get { return this.tag; }
            set { this.tag = value; }
        }

        /// <summary>
        /// タグ
        /// </summary>
        private object tag = null;
    }




    /// <summary>
    /// Tree構造
    /// </summary>
    [Serializable]
    public class CTree
    {
        public CNode Root
        {
            get { return this.root; }
        }

        public List<CNode> NodeList
        {
            get { return this.nodeList; }
        }

        public List<CLink> LinkList
        {
            get { return this.linkList; }
        }  
        
        public List<CLink> BehindLinkList
        {
            get { return this.behindLinkList; }
        }

        public object Tag
        {
            get { return this.tag; }
            set { this.tag = value; }
        }

        /// <summary>
        /// 最大の深さ
        /// </summary>
        public int DepthMax
        {
            get
            {
                // Gives -1 for an empty list. Otherwise it reads only nodes in NodeList, using
                // depths from the last RebuildTree, or 0 before the first one.
                int ret = -1;
                foreach (CNode node in this.nodeList)
                {
                    if (node.Depth > ret) ret = node.Depth;
                }
                return ret;
            }
        }


        private CNode root = null;

        /// <summary>
        /// ノードリスト
        /// </summary>
        private List<CNode> nodeList = new List<CNode>();

        /// <summary>
        /// リンクリスト
        /// </summary>
        private List<CLink> linkList = new List<CLink>();

        /// <summary>
        /// 見た目用リンクリスト
        /// </summary>
        private List<CLink> behindLinkList = new List<CLink>();


        /// <summary>
        /// ユーザー定義
        /// </summary>
        private object tag = null;

        private CTree() { }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="_root"></param>
        public CTree(CNode _root)
        {
            // The root becomes NodeList[0], the entry that RebuildTree lays out.
            this.root = _root;
            this.nodeList.Add(_root);
        }

        public void RebuildTree()
        {
            // Starts from NodeList[0] rather than Root, and throws ArgumentOutOfRangeException if
            // the list is empty.
            if (this.nodeList[0] != null) this.nodeList[0].InitializePosition();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sNode"></param>
        /// <returns></returns>
        public CNode FindNode(object sNode)
        {
            // A linear search that returns the first match. The == test on object compares
            // references, so an equal but different string or boxed value is not found; null
            // entries are skipped, and a null argument matches a node whose payload is null.
            for (int i = 0; i < this.nodeList.Count; i++)
            {
                if (this.nodeList[i] == null) continue;
                if (this.nodeList[i].NodeRaw == sNode) return this.nodeList[i];
            }
            return null;
        }        
    }

    
}
