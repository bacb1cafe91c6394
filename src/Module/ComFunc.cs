/*
 * Static helpers shared by the output code: Windows message boxes, JSON writing under the shtml
 * output root, cleanup of event names, dates and team titles, a status label built from grouping
 * and roll-call flags, output and copy folder paths, folder checks and clearing, the database
 * connection string, and a copy that skips unchanged files. Paths are built in layers:
 * GetPathOutputHtml reads OPTION_SETTING.ini, GetPathSHtml appends syvoria/shtml/, and OutputJson
 * writes beneath that. Settings are read again through ComIni on every call, so an edited ini
 * takes effect on the next call. Every method passes any exception it catches on to its caller.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.IO;
using System.Collections;
using Newtonsoft.Json;
using System.Text.RegularExpressions;




namespace DRANERIO.DRANERIO.Module
{
    /// <summary>
    /// 共通処理
    /// </summary>
    public class ComFunc
    {
        /// <summary>
        /// メッセージ表示(エラー)
        /// </summary>
        /// <param name="p_strMessage"></param>
        public static void ErrorMessage(string p_strMessage)
        {
            try
            {
                // Modal error box with only an OK button and the fixed title エラー; the call blocks
                // until the user closes it.
                MessageBox.Show(p_strMessage,
                                "エラー",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error,
                                MessageBoxDefaultButton.Button1);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// メッセージ表示(警告)
        /// </summary>
        /// <param name="p_strMessage"></param>
        public static void ExclamationMessage(string p_strMessage)
        {
            try
            {
                // Same as ErrorMessage but with the warning icon and the fixed title 警告.
                MessageBox.Show(p_strMessage,
                                "警告",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation,
                                MessageBoxDefaultButton.Button1);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// メッセージ表示(情報)
        /// </summary>
        /// <param name="p_strTitle"></param>
        /// <param name="p_strMessage"></param>
        public static void InformationMessage(string p_strTitle, string p_strMessage)
        {
            try
            {
                // Unlike the error and warning boxes, the caller supplies the title here.
                MessageBox.Show(p_strMessage,
                                p_strTitle,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// メッセージ表示(質問)
        /// ＯＫ／キャンセル、キャンセル既定ボタン選択
        /// </summary>
        /// <param name="p_strTitle"></param>
        /// <param name="p_strMessage"></param>
        public static DialogResult ConfirmMessage(string p_strTitle, string p_strMessage)
        {
            try
            {
                // Button2 is Cancel, so pressing Enter without choosing cancels; callers must
                // check for DialogResult.OK to go ahead.
                return MessageBox.Show(p_strMessage,
                                p_strTitle,
                                MessageBoxButtons.OKCancel,
                                MessageBoxIcon.Question,
                                MessageBoxDefaultButton.Button2);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 対象Json作成メソッド
        /// </summary>
        /// <param name="p_htbOutput">Json化対象連想配列</param>
        /// <param name="p_strPath">JsonのPath</param>
        /// <param name="p_strFileName">Json名</param>
        /// <param name="p_bolForcedFlg">強制出力フラグ</param>
        public static void OutputJson(Hashtable p_htbOutput, string p_strPath, string p_strFileName, bool p_bolForcedFlg = false)
        {
            try
            {
                // 生成したときのフォルダがなかったらフォルダを生成する
                if (!String.IsNullOrEmpty(p_strPath))
                {
                    // Creates any missing intermediate folders and does nothing if the folder
                    // already exists. When p_strPath is empty, nothing is created, so the shtml
                    // root itself must already exist before the write below.
                    Directory.CreateDirectory(ComFunc.GetPathSHtml() + p_strPath);
                }

                // Jsonに変換
                string _strJson = JsonConvert.SerializeObject(p_htbOutput);

                // Jsonを出力する
                // Jsonの出力判定
                bool _bolIsOutput = true;
                // A forced write skips the comparison entirely. Otherwise the existing file is
                // compared only when FileDiffJudgeFlg in SYVORIA_HTML_SETTING.ini is exactly "1";
                // any other value, including a missing key (which reads as ""), always rewrites.
                if (p_bolForcedFlg)
                {
                    _bolIsOutput = true;
                }
                else if (ComIni.GetIniValue(ComDef.CNST_SYVORIA_HTML_SETTING_PATH, "Output", "FileDiffJudgeFlg").Equals("1"))
                {
                    if (File.Exists(ComFunc.GetPathSHtml() + p_strPath + p_strFileName))
                    {
                        using (StreamReader sr = new StreamReader(ComFunc.GetPathSHtml() + p_strPath + p_strFileName))
                        {
                            // The whole existing file is read and compared as exact text, so any
                            // difference in the serialized output, even in key order or
                            // whitespace, causes a rewrite.
                            string _strCompareJson = sr.ReadToEnd();
                            if (_strJson.Equals(_strCompareJson))
                            {
                                // An identical file is left untouched, which keeps its last-write
                                // time unchanged for FileCopy's timestamp check.
                                _bolIsOutput = false;
                            }
                        }
                    }
                }

                // Jsonの出力フラグがTrueの場合
                if (_bolIsOutput)
                {   // Jsonファイルを出力
                    // Without an append flag, StreamWriter replaces any existing file; the file
                    // name is joined to the folder path with no separator added, so p_strPath must
                    // end with a slash when it is not empty.
                    using (StreamWriter sw = new StreamWriter(ComFunc.GetPathSHtml() + p_strPath + p_strFileName))
                    {
                        sw.Write(_strJson);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 競技名称カットメソッド
        /// </summary>
        /// <param name="p_strKyogiMei">カット対象競技名称</param>
        /// <returns>カット後競技名称</returns>
        public static string CutKyogiMei(string p_strKyogiMei)
        {
            try
            {
                // The lazy .*? removes each half-width parenthesised part on its own, for example
                // "100m(A)(B)" becomes "100m". Full-width parentheses are not matched, and
                // Singleline lets a group span line breaks. With nesting, "a(b(c)d)" becomes
                // "ad)". A null input throws.
                Regex _regParenthesis = new Regex(@"\(.*?\)", RegexOptions.Singleline);
                return _regParenthesis.Replace(p_strKyogiMei, "");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 年月日フォーマットメソッド
        /// </summary>
        /// <param name="p_strDate">日付(YYYYMMDD)</param>
        /// <returns>短い日付形式の文字列</returns>
        public static string FormatDate(string p_strDate)
        {
            try
            {
                // The input must be exactly eight digits in yyyyMMdd order, or ParseExact throws
                // FormatException. The null provider means the current culture is used.
                DateTime dt = DateTime.ParseExact(p_strDate, "yyyyMMdd", null);

                // "d" is the current culture's short date pattern, so the output text depends on
                // the machine's regional settings.
                return dt.ToString("d");

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        /// <summary>
        /// 組分ステータス取得メソッド
        /// </summary>
        /// <param name="p_strKyogiFlg">競技フラグ</param>
        /// <param name="p_strKinouFlg">処理フラグ</param>
        /// <param name="p_strRollCallFlg">RC状態フラグ</param>
        /// <param name="p_strKHost">個別競技処理パソコン名</param>
        /// <param name="p_strRHost">RC処理パソコン名</param>
        /// <param name="p_strKumiwakeFlg">組分フラグ</param>
        /// <returns>組分状況</returns>
        public static string GetKumiStatus(string p_strKyogiFlg, string p_strKinouFlg, string p_strRollCallFlg, string p_strKHost, string p_strRHost, string p_strKumiwakeFlg)
        {
            try
            {
                string _strReturn = "";

                // The checks run in a fixed priority order and the first match wins. For example,
                // KyogiFlg "1" gives 確定 even while KHost is set, and KinouFlg "2" with a host
                // gives 入力中 even when KyogiFlg is "7".
                if (p_strKyogiFlg == "1")
                {
                    _strReturn = "確定";
                }
                else if (p_strKinouFlg == "2" && !String.IsNullOrEmpty(p_strKHost))
                {
                    _strReturn = "入力中";
                }
                else if (p_strKyogiFlg == "7")
                {
                    _strReturn = "審議中";
                }
                else if (p_strRollCallFlg == "1")
                {
                    _strReturn = "RC済";
                }
                else if (p_strKinouFlg == "1" && !String.IsNullOrEmpty(p_strKHost))
                {
                    _strReturn = "RC入力中";
                }
                else if (p_strKumiwakeFlg == "2" && p_strRollCallFlg == "6" && p_strKyogiFlg == "6")
                {
                    _strReturn = "";
                }
                else if (!String.IsNullOrEmpty(p_strRHost))
                {
                    _strReturn = "組分中";
                }
                else if (p_strKumiwakeFlg != "2")
                {
                    _strReturn = "未組分";
                }
                else
                {
                    _strReturn = "";
                }

                return _strReturn;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// htmlBR形式の文字列に変換するメソッド
        /// </summary>
        /// <param name="strReplace">変換前文字列</param>
        /// <returns>変換済文字列</returns>
        public static string BrReplace(string strReplace)
        {
            // Turns escaped &lt; and &gt; back into < and >, so stored markup such as <br/>
            // becomes live HTML. Null or empty input gives "".
            try
            {
                string _strReturn = "";
                if (!String.IsNullOrEmpty(strReplace))
                {
                    _strReturn = strReplace;
                    _strReturn = _strReturn.Replace("&lt;", "<");
                    _strReturn = _strReturn.Replace("&gt;", ">");
                }
                return _strReturn;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// チーム名の取得
        /// </summary>
        /// <param name="strTeamTitle">DBのチームタイトル情報</param>
        /// <returns>チーム名称</returns>
        public static string GetTeamTitle(string strTeamTitle)
        {
            try
            {
                // チーム名称初期化
                string _strTeamName = "";

                // チーム名称がある場合
                if (!String.IsNullOrEmpty(strTeamTitle))
                {   // 区切り文字で分割
                    string[] _strSeparate = new string[] { "<br/>" };
                    // The split is on the exact, case-sensitive text "<br/>"; "<br>" or "<BR/>" do
                    // not split.
                    string[] strTeamData = strTeamTitle.Split(_strSeparate, StringSplitOptions.None);
                    // 取り出せた場合
                    if (strTeamData.Length == 2)
                    {
                        // Only a title with exactly one separator yields a name. "A<br/>B" gives
                        // "B", while "B" alone or "A<br/>B<br/>C" gives "".
                        _strTeamName = strTeamData[1];
                    }
                }
                return _strTeamName;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// HTMLファイル出力先フォルダパス取得メソッド
        /// </summary>
        /// <returns>HTMLファイル出力先フォルダパス(パスは「\」と「\\」両方対応する)</returns>
        public static string GetPathOutputHtml()
        {
            try
            {
                // 出力先フォルダパス初期化
                string _strPath = "";

                // 出力先フォルダパス情報取得
                string _strIniValue = ComIni.GetIniValue( ComDef.CNST_OPTION_SETTING_PATH , "Html"  , "HtmlOutputPath" );

                // 生成場所がブランクの場合
                if (String.IsNullOrEmpty(_strIniValue))
                {
                    // The blank fallback is relative to the process's current directory, not an
                    // absolute path.
                    _strPath = ComDef.CNST_PATH_OUTPUT_HTML;
                }
                // 生成場所に値が入力されている場合
                else
                {
                    // A backslash is always inserted, so a value of C:\web gives
                    // C:\web\OutputHtml\, and C:\web\ gives a doubled separator, which Windows
                    // accepts.
                    _strPath = _strIniValue + "\\OutputHtml\\";
                }
                
                return _strPath;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// HTMLファイルコピー先フォルダパス取得メソッド
        /// </summary>
        /// <returns>HTMLファイルコピー先フォルダパス(パスは「\」と「\\」両方対応する)</returns>
        public static string GetPathCopyHtml()
        {
            try
            {
                // コピー先フォルダパス初期化
                string _strPath = "";

                // コピー先フォルダパス情報取得
                string _strIniValue = ComIni.GetIniValue( ComDef.CNST_OPTION_SETTING_PATH , 
                                                          "Html",
                                                          "HtmlCopyPath" );

                // 生成場所がブランクの場合
                if (String.IsNullOrEmpty(_strIniValue))
                {
                    // 何もしない(ブランクのまま)
                    _strPath = "";
                }
                // 生成場所に値が入力されている場合
                else
                {
                    // A blank setting stays "" rather than falling back to a default, so callers
                    // can use an empty result to mean that no copy folder is configured.
                    _strPath = _strIniValue + "\\";
                }

                return _strPath;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 指定フォルダにファイル・フォルダがあるか判定
        /// </summary>
        /// <param name="p_strFolderPath">対象フォルダパス</param>
        /// <returns>True:ファイルがある/False:ファイルがない</returns>
        public static bool IsFilesInFolder(string p_strFolderPath)
        {
            try
            {
                bool _bolReturn = false;

                // Only direct children are counted: a single empty subfolder is enough to return
                // true. A path that does not exist returns false instead of throwing.
                if (Directory.Exists(p_strFolderPath))
                {   
                    // 直下にあるファイル、フォルダファイルを合算
                    int intFilesNum = Directory.GetFiles(p_strFolderPath).Length
                                    + Directory.GetDirectories(p_strFolderPath).Length;
                    _bolReturn = (intFilesNum > 0) ? true : false;
                }
                else
                {
                    _bolReturn = false;
                }

                return _bolReturn;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 指定フォルダのファイルを削除する
        /// </summary>
        /// <param name="p_strFolderPath">対象フォルダパス</param>
        public static void DeleteFilesInFolder(string p_strFolderPath)
        {
            try
            {
                if (Directory.Exists(p_strFolderPath))
                {   // フォルダを削除してから同じフォルダを生成する
                    // Deletes the whole tree and then recreates it empty. A missing folder is left
                    // missing. If a file is held open elsewhere, Delete throws, possibly after
                    // some entries are already gone, and the folder is not recreated.
                    Directory.Delete(p_strFolderPath, true);
                    Directory.CreateDirectory(p_strFolderPath);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// htmlファイルのルートパス取得メソッド
        /// </summary>
        /// <returns>htmlファイルのルートパス</returns>
        public static string GetPathSHtml()
        {
            try
            {
                // The shtml root is the output folder plus syvoria/shtml/. OutputJson builds every
                // path from this.
                return ComFunc.GetPathOutputHtml()
                                + ComDef.CNST_PATH_NANA21V
                                + @"shtml/";
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 接続文字列取得メソッド
        /// </summary>
        /// <returns>接続文字列</returns>
        public static string GetConnectionString()
        {
            try
            {
                // Only the literal, case-sensitive token "(Local)" in the built-in string is
                // replaced, so the ini value becomes the Data Source while every other part of the
                // connection string stays fixed.
                string _strConnectionString = ComDef.CNST_CONNECTION_STRING;

                // 接続先の設定
                string _strIniValue = ComIni.GetIniValue( ComDef.CNST_SYVORIA_HTML_SETTING_PATH , "Database" , "SyvoriaDatabaseIpAddress" );

                // 接続先が設定されている場合
                if (!String.IsNullOrEmpty(_strIniValue))
                {
                    // 名称を変更する(PC名指定)
                    _strConnectionString = _strConnectionString.Replace("(Local)", _strIniValue);
                }

                return _strConnectionString;

            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 指定ファイルパスにコピーするメソッド
        /// </summary>
        /// <param name="p_sourceFileName">コピー元ファイルパス</param>
        /// <param name="p_destFileName">コピー先ファイルパス</param>
        /// <param name="p_bolForcedFlg">強制コピーフラグ</param>
        public static void FileCopy(string p_sourceFileName, string p_destFileName, bool p_bolForcedFlg = false)
        {

            try
            {
                // A forced copy always overwrites. Without the flag, a missing destination is
                // copied, and an existing one is copied only when its last-write time differs from
                // the source's.
                if (p_bolForcedFlg)
                {
                    File.Copy(p_sourceFileName, p_destFileName, true);
                }
                else if (File.Exists(p_destFileName))
                {
                    // File.Copy on Windows gives the copy the source's last-write time, so after
                    // one copy the times match and later calls skip the file until the source
                    // changes. Times are compared exactly, so any difference, older or newer,
                    // triggers a copy.
                    if (File.GetLastWriteTime(p_sourceFileName).Equals(File.GetLastWriteTime(p_destFileName)))
                    {
                        // 更新日付が同じの場合は処理しない
                    }
                    else
                    {
                        File.Copy(p_sourceFileName, p_destFileName, true);
                    }
                }
                else
                {
                    // The destination folder must already exist; File.Copy does not create it.
                    File.Copy(p_sourceFileName, p_destFileName, true);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
