/*
 * Defines the roles and severity levels used by findings, and the contract a checking plugin
 * implements. The contract covers descriptive and state properties, Check overloads returning
 * CCheck findings for a sentence, a paragraph or a whole document, and exercise generation from
 * sentences at a given difficulty type. It also has an optional setup dialog and a free Tag, and
 * plugins are disposable.
 */
using System;
using System.Collections.Generic;

namespace saezuri.plugin
{
    public enum ROLETYPE
    {
        OTHER = 0,                      //その他
        PROOFREADING = 1,              //校正(誤字・脱字 談話の整合性 二重表現の検出)
        POLISH = 2,                  //推敲(表現変更)
        COMMENT = 3                  //文のスタイルチェック(基礎レベル”です・ます”のエラー検出など 発展的には様々あり)
    }

    /// <summary>
    /// NULL is the level a new CCheck starts with; the LV values rise in severity from LV0_DISABLE
    /// to LV3_ERROR.
    /// </summary>
    public enum POINTOUTLEVEL
    {
        NULL = 0,
        LV0_DISABLE = 1,                   //管理対象 指摘はしない
        LV1_ATTENTION = 2,                //指摘内容の一番軽いもの(入力文を挿入しすぎている可能性がある　など)
        LV2_WARNING = 3,
        LV3_ERROR = 4,
        INFORMATION = 5
    }

    public interface IPlugin : IDisposable
    {
        //---------------------
        #region POBS表示管理
        /// <summary>
        /// プラグイン名を取得(XMLファイル名)
        /// </summary>                
        string AssemblyName { get; }

        /// <summary>
        /// プラグイン登録名を取得
        /// </summary>        
        string Name { get; }
        
        /// <summary>
        /// プラグインの説明を取得
        /// </summary>        
        string Description { get; }
                
        /// <summary>
        /// プラグインの有効/無効状態を取得
        /// </summary>
        /// <returns>プラグインの有効/無効状態</returns>
        bool Enabled { get; }
        
        string Help { get; }        
        string Version { get; }
        bool EnabledCheck { get; }

        ROLETYPE Role { get; }
        #endregion
        //自分でチェックを行わないタイプのプラグインのためのチェック関数群
        #region チェック処理
        //出力表示を気にしなくてよい場合は文章単位のデータを受け取る
        List<CCheck> Check(NLP.CSentence SentencesData);
        /// <summary>
        /// The paragraph and document overloads return findings in the same CCheck form as the
        /// sentence overload.
        /// </summary>
        List<CCheck> Check(NLP.CParagraph ParagraphData);
        List<CCheck> Check(NLP.CDocument DocumentData);
        #endregion


        //-----------------------
        #region mistake入力 問題作成支援
        //プラグインがmistake作成に対応しているか
        bool EnabledMistake { get; }

        //type = 難易度
        List<CExercise> Exercise(NLP.CSentence SentencesData, int type);

        //複数文優先
        List<CExercise> Exercise(List<NLP.CSentence> SentencesData, int type);

        /// <summary>
        /// Exercise categories the plugin offers, alongside the type argument passed to Exercise.
        /// </summary>
        List<CExerciseCategory> ExerciseTypeList { get; }
        #endregion


        //-----------------------
        #region それ以外
        bool HasSetupDialog { get; }
        void ShowSetupDialog();

		 object Tag { get; set; }
        #endregion

    }
}
