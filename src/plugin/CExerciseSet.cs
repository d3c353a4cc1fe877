using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Ionic.Zip;
using saezuri.NLP;

namespace saezuri.plugin
{
    /// <summary>
    /// 演習セット
    /// </summary>
    public class CExerciseSet
    {
        /// <summary>
        /// IDを取得・指定
        /// </summary>
        public string ID { get; set; }
        public string Infomation { get; set; }
        /// <summary>
        /// List&lt;Exercise&lt;が変換された物のみなので，
        /// 出題するのはこちらのほうがよい（名前間違い）
        /// </summary>
        public List<CExercise> ExerciseList { get; private set; }
        /// <summary>
        /// Its unit is not fixed here; it is only stored, never checked against elapsed time.
        /// </summary>
        public int TotalLimitTime { get; set; }
        public bool CanBack { get; set; }
        public bool VisibleOfPoint { get; set; }
        public int PassingMark { get; set; }
        public bool GameMode { get; set; }
        public string User { get; set; }
        /// <summary>
        /// Start and end are stored separately and never ordered or checked here, so an unset end
        /// leaves DateTime.MinValue.
        /// </summary>
        public DateTime TimeOfStart { get; set; }
        public DateTime TimeOfEnd { get; set; }
        /// <summary>
        /// Compared with PassingMark only by callers; nothing here clamps the total.
        /// </summary>
        public int TotalPoint { get; set; }
    }
}
