/*
 * Reads a text file after guessing its character encoding from its raw bytes, and offers Japanese
 * text helpers: kana and width conversion, checks of which script a string uses, and kanji
 * statistics. ReadFile calls GetCharacterCode and falls back to UTF-8 when that returns null. The
 * conversion and classification methods are static, independent of each other, and share no state.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using Ionic.Zlib;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace saezuri.NLP
{
  // 半角、全角変換 http://msdn.microsoft.com/ja-jp/library/microsoft.visualbasic.strings.strconv%28v=vs.110%29.aspx

  public class CNLP
  {

    //Properties

    public static System.Text.Encoding CODE_JIS { get { return System.Text.Encoding.GetEncoding(50220); } }
    /// <summary>
    /// Each getter builds a new Encoding object on every access rather than caching one.
    /// </summary>
    public static System.Text.Encoding CODE_SJIS { get { return System.Text.Encoding.GetEncoding(932); } }
    public static System.Text.Encoding CODE_UTF8 { get { return System.Text.Encoding.UTF8; } }
    public static System.Text.Encoding CODE_EUC { get { return System.Text.Encoding.GetEncoding(51932); } }
    public static System.Text.Encoding CODE_UNICODE { get { return System.Text.Encoding.Unicode; } }

    /// <summary>
    /// 文書を読み込む ( BOMありの場合は判定できます )
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    public static string ReadFile(string filename)
    {
      try
      {
        // A null result means the encoding could not be decided, so UTF-8 is used as the default.
        System.Text.Encoding code = CNLP.GetCharacterCode(filename);
        if (code == null) code = CNLP.CODE_UTF8;
        string text = System.IO.File.ReadAllText(filename, code);
        // Line endings are changed only when no CRLF exists anywhere, e.g. "a\nb" becomes
        // "a\r\nb". A file that mixes CRLF with lone LF keeps its mixed endings.
        if (text.IndexOf("\r\n") == -1)
        {
          if (text.IndexOf('\r') != -1) text = text.Replace("\r", "\r\n");
          else if(text.IndexOf('\n') != -1) text = text.Replace("\n", "\r\n");
        }
        return text;
      }
      catch (System.Exception ex)
      {
        // Any failure shows a message box naming the file and returns an empty string, so callers
        // cannot tell a failed read from an empty file.
        MessageBox.Show(String.Format("ファイル[{1}]を開く際にエラーが発生しました．\r\n\r\n{0}", ex.ToString(), System.IO.Path.GetFileName(filename)));
        return "";
      }
    }

    public static System.Text.Encoding GetCharacterCode(string filename)
    {
      // ファイルが存在しない場合，このメソッドでは文字コードの判定はできません
      if (!File.Exists(filename)) return null;
      //ファイルを開く
      FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
      // Reads the whole file into memory with a single Read call before any scanning.
      byte[] buffer = new byte[fs.Length];
      fs.Read(buffer, 0, buffer.Length);
      fs.Close();
      //文字コードを取得する
      int len = buffer.Length;
      byte b1, b2, b3, b4;
      bool unicodeFlag = false;
      //Unicode(Shift-JIS以外)に現れ、バイナリファイル以外に現れにくい文字コード
      for (int i = 0; i < len; i++)
      {
        b1 = buffer[i];
        // Bytes 0x00–0x06, 0x7F and 0xFF are taken as signs of UTF-16 or binary data. A zero byte
        // followed by a byte no higher than 0x7F returns little-endian UTF-16 at once, as in "AB"
        // stored as 41 00 42 00.
        if (b1 <= 0x06 || b1 == 0x7F || b1 == 0xFF)
        {
          //Unicode(UTF-16)
          unicodeFlag = true;
          //バイナリである可能性
          if (b1 == 0x00 && i < len - 1 && buffer[i + 1] <= 0x7F)
          {
            //UTF-16
            return System.Text.Encoding.Unicode;
          }
        }
      }
      //その他の文字コード
      if (unicodeFlag)
      {
        // Such bytes without that zero-byte pattern give null, so ReadFile falls back to UTF-8.
        return null;
      }
      // ASCII以外の文字が無い場合
      bool utf8Flag = true;
      // If there is no ESC byte and no byte of 0x80 or higher, the text is plain ASCII. An empty
      // file also ends up here and returns ASCII.
      for (int i = 0; i < len; i++)
      {
        b1 = buffer[i];
        if ((b1 == 0x1B || 0x80 <= b1))
        {
          utf8Flag = false;
          break;
        }
      }
      if (utf8Flag)
      {
        return System.Text.Encoding.ASCII;
      }
      //JIS or ASCII
      for (int i = 0; i < len - 2; i++)
      {
        // Looks for ISO-2022 escape sequences, and any recognised one returns JIS. The bounds
        // checks on i keep the four-byte and six-byte lookaheads inside the buffer.
        b1 = buffer[i];
        b2 = buffer[i + 1];
        b3 = buffer[i + 2];
        //                      ESC    $     @    -    $    B    -  (B    ESC    $   (    O
        // http://ja.wikipedia.org/wiki/ISO/IEC_2022
        if (b1 == 0x1b)
        {
          //ISO-2022-JP-1
          if (b2 == 0x24 && b3 == 0x40)
          {
            return CNLP.CODE_JIS;
          }
          //ISO-2022-JP
          else if (b2 == 0x24 && b3 == 0x42)
          {
            return CNLP.CODE_JIS;
          }
          else if (b2 == 0x28 && (b3 == 0x42 || b3 == 0x4a)) // (B, (J
          {
            return CNLP.CODE_JIS;
          }
          else if (b2 == 0x28 && b3 == 0x49) // I (kana) status
          {
            return CNLP.CODE_JIS;
          }
          else
          {
            if (i < len - 3)
            {
              b4 = buffer[i + 3];
              if (b2 == 0x24 && b3 == 0x28 && b4 == 0x44) //ISO-2022-JP-2004
              {
                return CNLP.CODE_JIS;
              }
              else if (i < len - 5 && b2 == 0x26 && b3 == 0x40 && b4 == 0x1b && buffer[i + 4] == 0x24 && buffer[i + 5] == 0x42)
              {
                //ISO-2022-JP-2
                return CNLP.CODE_JIS;
              }
            }
          }
        }
      }
      //日本語文字コード
      int sjisCnt = 0, eucCnt = 0, utf8Cnt = 0;
      //各種日本語文字コードである可能性があるかのチェック(戻り値で判定しないのは、他の処理も行なうため)
      for (int i = 0; i < len - 1; i++)
      {
        // Counts bytes that form Shift-JIS lead and trail pairs, skipping past each matched pair.
        b1 = buffer[i];
        b2 = buffer[i + 1];
        if (((0x81 <= b1 && b1 <= 0x9F) || (0xE0 <= b1 && b1 <= 0xFC)) &&
            ((0x40 <= b2 && b2 <= 0x7E) || (0x80 <= b2 && b2 <= 0xFC))
        )
        {
          sjisCnt += 2;
          i++;
        }
      }
      for (int i = 0; i < len - 1; i++)
      {
        // Counts EUC-JP two-byte pairs in 0xA1–0xFE, 0x8E half-width kana pairs, and three-byte
        // 0x8F sequences.
        b1 = buffer[i];
        b2 = buffer[i + 1];
        if (
             ((0xA1 <= b1 && b1 <= 0xFE) && (0xA1 <= b2 && b2 <= 0xFE)) ||
             ((b1 == 0x8E) && (0xA1 <= b2 && b2 <= 0xDF))
        )
        {
          eucCnt += 2;
          i++;
        }
        else if (i < len - 2)
        {
          b3 = buffer[i + 2];
          if (b1 == 0x8F && (0xA1 <= b2 && b2 <= 0xFE) &&
              (0xA1 <= b3 && b3 <= 0xFE)
          )
          {
            eucCnt += 3;
            i += 2;
          }
        }
      }
      for (int i = 0; i < len - 1; i++)
      {
        // Counts only two-byte and three-byte UTF-8 sequences; four-byte sequences add nothing.
        b1 = buffer[i];
        b2 = buffer[i + 1];
        if ((0xC0 <= b1 && b1 <= 0xDF) && (0x80 <= b2 && b2 <= 0xBF))
        {
          utf8Cnt += 2;
          i++;
        }
        else if (i < len - 2)
        {
          b3 = buffer[i + 2];
          if ((0xE0 <= b1 && b1 <= 0xEF) &&
              (0x80 <= b2 && b2 <= 0xBF) &&
              (0x80 <= b3 && b3 <= 0xBF)
          )
          {
            utf8Cnt += 3;
            i += 2;
          }
        }
      }
      System.Diagnostics.Debug.WriteLine(String.Format("sjis = {0}, euc = {1}, utf8 = {2}", sjisCnt, eucCnt, utf8Cnt));
      // Only a strict winner is returned, and ties give null. For example, "あ" in UTF-8 is E3 81
      // 82, which scores utf8 3, sjis 2 (E3 81 also looks like a pair) and euc 0, so UTF-8 is
      // chosen.
      if (eucCnt > sjisCnt && eucCnt > utf8Cnt)
      {
        //EUC-JP
        return CNLP.CODE_EUC;
      }
      else if (sjisCnt > eucCnt && sjisCnt > utf8Cnt)
      {
        //SJIS
        return CNLP.CODE_SJIS;
      }
      else if (utf8Cnt > eucCnt && utf8Cnt > sjisCnt)
      {
        //UTF-8
        return System.Text.Encoding.UTF8;
      }
      //Unknown
      return null;
    }
    

    /// <summary>
    /// 文字列のひらがな・カタカナの変換（半角・全角の変換）
    /// </summary>
    /// <returns></returns>
    public static string StrConvKata2Hira(string _str)
    {
      // Passing 0 as the locale ID means the default locale is used for the conversion.
      return Strings.StrConv(_str, VbStrConv.Hiragana, 0);
    }
    public static string StrConvHira2Kata(string _str)
    {
      return Strings.StrConv(_str, VbStrConv.Katakana, 0);
    }
    public static string StrConvHalf2Wide(string _str)
    {
      return Strings.StrConv(_str, VbStrConv.Wide, 0);
    }
    public static string StrConvWide2Half(string _str) 
    {
      return Strings.StrConv(_str, VbStrConv.Narrow, 0);
    }

    /// <summary>
    /// カタカナだけかを検査
    /// </summary>
    /// <param name="_str"></param>
    public static bool IsKatakana(string _str)
    {
      // The * quantifier lets an empty string pass. Half-width katakana lie outside the Katakana
      // block, so they fail this check.
      return Regex.IsMatch(_str, @"^\p{IsKatakana}*$");
    }

    /// <summary>
    /// ひらながだけかを検査
    /// </summary>
    /// <param name="_str"></param>
    public static bool IsHiragana(string _str)
    {
      return Regex.IsMatch(_str, @"^\p{IsHiragana}*$");
    }

    /// <summary>
    /// 漢字かを調べる（http://www.vector.co.jp/magazine/softnews/130407/n1304073.html）
    /// </summary>
    /// <param name="_str"></param>
    /// <returns></returns>
    public static bool IsKanji(string _str)
    {
      // Only the basic CJK Unified Ideographs block counts, so extension-block characters make the
      // result false.
      return Regex.IsMatch(_str, @"^\p{IsCJKUnifiedIdeographs}*$");
    }

    /// <summary>
    /// テキストに対する漢字率を計算
    /// </summary>
    /// <param name="_text"></param>
    /// <returns>テキストに対する漢字率(改行を除く．0-100[%])</returns>
    public static int GetKanjiRate(string _text)
    {
      // Only CRLF pairs are removed, so a lone CR or LF still counts toward the total length.
      string s = _text.Replace("\r\n", "");

      if(string.IsNullOrEmpty(s))
      {
        return 0;
      }
      else
      {
        int retCnt = s.Length;
        double retratio = 0;
        int kanjiCnt = 0;
        // This check is always true here, because the empty case has already returned.
        if (retCnt != 0)
        {
          for (int i = 0; i < s.Length; i++)
          {
            // Each UTF-16 char is tested on its own, so a kanji stored as a surrogate pair counts
            // as two non-kanji characters.
            if(Regex.IsMatch(s[i].ToString(), @"^\p{IsCJKUnifiedIdeographs}*\z")) kanjiCnt++;
          }
          // The ratio is cut to one decimal place, then the return truncates it to a whole number.
          // For example, 1 kanji in 3 characters gives 333 / 10.0 = 33.3, which returns 33.
          retratio = (int)(((double)kanjiCnt / retCnt) * 1000) / 10.0;
        }
        return (int)retratio;
      }
    }

    /// <summary>
    /// テキストに対して使用している漢字リストと含有量を求める
    /// </summary>
    /// <param name="_text"></param>
    /// <returns></returns>
    public static Dictionary<char, int> GetKanjiContentList(string _text)
    {
      // 保存場所
      Dictionary<char, int> retlist = new Dictionary<char, int>();
      // 検査
      for (int i = 0; i < _text.Length; i++)
      {
        // Each distinct kanji maps to how many times it occurs. Text with no kanji yields an empty
        // dictionary, and line breaks are not skipped here.
        char c = _text[i];
        if (Regex.IsMatch(c.ToString(), @"^\p{IsCJKUnifiedIdeographs}*\z"))
        {
          if (!retlist.ContainsKey(_text[i])) retlist.Add(_text[i], 1);
          else retlist[c]++;
        }
      }
      // 帰る
      return retlist;
    }


  }
}
