/*
 * Builds the timetable JSON and drives the output of each round's result files. OutputJson calls
 * GetData, which uses stored procedures to read the dates, one timetable table for each date,
 * event key and gender key, a second row list from SyumokuBetsuList and three existence flags into
 * a nested Hashtable. OutputJson then passes each row of every date's 'a'/'a' table to
 * OutputResult, writes TimeTable.json, copies TimeTable.html and stores a copy on TaikaiInfo.
 * PHtbOutputInfo is the state these calls share: GetData registers each result key with its group
 * end times, and OutputResult picks a track, leap or throwing writer and marks the key done so
 * later runs skip it. Cancellation stops before the files are written, and per-row failures become
 * one exception at the end.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace DRANERIO.DRANERIO.ModuleJson
{
    /// <summary>
    /// タイムテーブルクラス
    /// </summary>
    public class JsonTimeTable
    {
        /// <summary>
        /// プログレスバーセットデリゲート
        /// </summary>
        /// <param name="p_intProgress">プログレスバーの進捗</param>
        public delegate void DelSetPgbOutput(int p_intProgress);

        /// <summary>
        /// ラベルの出力ファイル名セットデリゲート
        /// </summary>
        /// <param name="p_strFileName">処理開始時の出力ファイル名</param>
        public delegate void DelSetLblOutputFile(string p_strFileName);

        /// <summary>
        /// ログ出力クラス
        /// </summary>
        private Module.Logger PLogOutput;

        /// <summary>
        /// 出力情報Hashtable
        /// Key:結果競技フラグ、Value:Hashtable
        /// {
        ///     Key:結果ファイル出力フラグ、Value:完了したか
        ///     Key:組別終了時刻リスト、Key:組名、Value:終了時刻
        ///  }
        /// </summary>
        private Hashtable PHtbOutputInfo = new Hashtable();


        /// <summary>
        /// 生成処理
        /// </summary>
        /// <param name="p_LogOutput">ログ出力クラス</param>
        public JsonTimeTable(ref Module.Logger p_LogOutput)
        {
            // Shares the caller's logger, which OutputJson uses on every path and which is also
            // handed by ref to each result writer created in OutputResult.
            PLogOutput = p_LogOutput;
        }


        /// <summary>
        /// 出力情報Hashtableをクリアする
        /// </summary>
        public void ClearPHtbOutputInfo()
        {
            // Replacing the table forgets every key's OutputFlg, so the next OutputJson run
            // registers the keys afresh and OutputResult writes every round again.
            PHtbOutputInfo = new Hashtable();
        }

        
        /// <summary>
        /// 出力する
        /// </summary>
        /// <param name="p_TaikaiInfo">大会情報クラス</param>
        /// <param name="p_CommentInfo">コメント情報クラス</param>
        /// <param name="p_ctsOutput">キャンセルトークン情報クラス</param>
        /// <param name="p_bolForcedFlg">常に更新するか True：常に更新、False：変更箇所のみ更新</param>
        public void OutputJson(ref Module.TaikaiInfo p_TaikaiInfo, Module.CommentInfo p_CommentInfo, DelSetPgbOutput p_pgbOutputTask, DelSetLblOutputFile p_pgbOutputFileTask, System.Threading.CancellationTokenSource p_ctsOutput, bool p_bolForcedFlg = false)
        {
            // The outer try logs and rethrows any failure, and its finally logs the end line on
            // success, failure or cancellation.
            try
            {
                // ログ出力
                PLogOutput.OutputLog("「タイムテーブル」\t出力開始");

                // エラー有無フラグ
                bool bolErrFlg = false;

                // A loop that runs once, so that break on cancellation can leave the block and
                // skip writing TimeTable.json, the HTML copy and the 5 progress step.
                for (int i = 0; i < 1; i++)
                {
                    // データ取得
                    // Dictionary<Key:日付, Value:
                    //  Dictionary<Key:種目キー 正式種目キー＋a, Value:
                    //      Dictionary<Key:性別キー 正式性別キー＋a, Value:Table50項目
                    //  >
                    // >
                    Hashtable htbTimeTable = this.GetData(p_TaikaiInfo);
                    
                    // ラベルの出力ファイルを『タイムテーブル』にセット
                    p_pgbOutputFileTask.Invoke("『タイムテーブル』出力中");

                    // プログレスバーの最後を100とした40%
                    try
                    {
                        // Dates are visited in Hashtable order, which need not match the order
                        // TimeTableCount returned them in.
                        foreach (string strKey_Hiduke in ((Hashtable)htbTimeTable["TimeTableList"]).Keys)
                        {
                            // Only the 'a' event and 'a' gender table of each date is walked; this
                            // assumes CNST_ARY_SHUMOKU and CNST_ARY_SEIBETSU both contain 'a', or
                            // the missing Hashtable entry yields null and the access throws.
                            DataSet dstTim = (DataSet)((Hashtable)((Hashtable)((Hashtable)htbTimeTable["TimeTableList"])[strKey_Hiduke])["Shumoku_a"])["Seibetsu_a"];
                            foreach (DataRow drwEach in dstTim.Tables["TimeTable"].Select())
                            {
                                // Each row is wrapped separately, so one failing round is logged
                                // with its KekkaFlg and the loop moves on to the remaining rows.
                                try
                                {
                                    // 結果競技出力
                                    this.OutputResult(p_TaikaiInfo, p_CommentInfo, strKey_Hiduke, drwEach["KekkaFlg"].ToString(), drwEach["KyogiMei"].ToString(), drwEach["Round"].ToString(), drwEach["Chakudori"].ToString(), p_bolForcedFlg);
                                }
                                catch (Exception ex)
                                {
                                    PLogOutput.ErrorLog("「タイムテーブル」\t競技結果一覧エラー有[" + drwEach["KekkaFlg"].ToString() + "]", ex);
                                    // Remembered so that, after the files are written, the method
                                    // still fails with one summary exception.
                                    bolErrFlg = true;
                                }
                                // Cancellation is checked after each row, so the row in progress
                                // finishes before the loops stop.
                                if (p_ctsOutput.IsCancellationRequested)
                                {
                                    break;
                                }
                            }

                            // Leaves the date loop too; the inner break only ended the row loop.
                            if (p_ctsOutput.IsCancellationRequested)
                            {
                                break;
                            }
                        }
                        // The no-error line is logged even when the loop stopped early for
                        // cancellation.
                        if (!bolErrFlg)
                        {
                            PLogOutput.OutputLog("「タイムテーブル」\t競技結果一覧エラー無");
                        }

                        // This break exits the single-pass for loop; because it is inside the try,
                        // the finally below still reports 40 before control leaves.
                        if (p_ctsOutput.IsCancellationRequested)
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        // Runs on success, exception and cancellation alike, so the progress
                        // delegate receives 40 for this stage in each case.
                        p_pgbOutputTask.Invoke(40);
                    }

                    // プログレスバーの最後を1とした5%
                    try
                    {
                        //ファイル出力
                        Module.ComFunc.OutputJson(htbTimeTable, null, "TimeTable.json", p_bolForcedFlg);

                        // HTMLファイルコピー
                        Module.ComFunc.FileCopy(Module.ComDef.CNST_PATH_BASE_HTML + "TimeTable/TimeTable.html", Module.ComFunc.GetPathSHtml() + "TimeTable.html", p_bolForcedFlg);

                        // 後から使用するため保持する
                        p_TaikaiInfo.SetHtbTimeTable((Hashtable)htbTimeTable.Clone());
                        // Reached only after the JSON write, the HTML copy and the Hashtable.Clone
                        // stored on TaikaiInfo all succeed; Clone copies only the top-level table,
                        // so the nested tables and DataTables are shared with what was just
                        // written.
                        PLogOutput.OutputLog("「タイムテーブル」\t一覧エラー無");
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        // Reached only if no cancellation occurred; a failing write still reports
                        // 5 before the exception propagates.
                        p_pgbOutputTask.Invoke(5);
                    }
                }
                if (bolErrFlg)
                {
                    // Per-row failures surface here, after TimeTable.json was written, or after a
                    // cancellation if errors occurred before it; the outer catch then logs this
                    // exception as well.
                    throw (new Exception("競技結果一覧出力時にエラーがありました。"));
                }

            }
            catch (Exception ex)
            {
                // Every exception, including the summary one, is logged here once more before it
                // is passed to the caller.
                PLogOutput.ErrorLog("「タイムテーブル」\tエラー有", ex);
                throw (ex);
            }
            finally
            {
                PLogOutput.OutputLog("「タイムテーブル」\t出力終了");
            }
        }


        /// <summary>
        /// データを取得する
        /// </summary>
        /// <param name="p_TaikaiInfo"></param>
        /// <returns></returns>
        public Hashtable GetData(Module.TaikaiInfo p_TaikaiInfo)
        {
            // Filled inside the using block; if any query or cast fails, the exception escapes and
            // no partial result is returned.
            Hashtable rtnHtbTimeTable = new Hashtable();

            try
            {
                // One connection serves every stored procedure call below and is closed when the
                // using block ends, even on an exception.
                using (SqlConnection cnn = new SqlConnection(Module.ComFunc.GetConnectionString()))
                {
                    cnn.Open();

                    // 日日程取得用
                    SqlCommand nitteiCmd = cnn.CreateCommand();
                    nitteiCmd.CommandType = CommandType.StoredProcedure;
                    // Each returned row supplies HIDUKE, used below as a key and as a stored
                    // procedure parameter, and HIDUKE_DISP, its display value.
                    nitteiCmd.CommandText = "TimeTableCount";
                    nitteiCmd.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());

                    DataTable nitteiDtb = new DataTable();
                    SqlDataAdapter nitteiDap = new SqlDataAdapter(nitteiCmd);
                    nitteiDap.Fill(nitteiDtb);

                    // Key/Value list of dates returned as NitteiList, kept in the row order
                    // TimeTableCount produced, unlike the Hashtable of dates below.
                    DataTable nitteiWorkDtb = new DataTable();
                    nitteiWorkDtb.Columns.Add("Key", typeof(string));
                    nitteiWorkDtb.Columns.Add("Value", typeof(string));

                    // 日日程のHashtable
                    Hashtable htbTimeTable = new Hashtable();

                    // 日程数分繰り返し
                    foreach (DataRow nitteiDrw in nitteiDtb.Rows)
                    {
                        // The cast requires HIDUKE to be a non-null string, since a DBNull throws
                        // InvalidCastException; a repeated date makes htbTimeTable.Add throw at
                        // the end of this iteration.
                        string strKeyHiduke = (string)nitteiDrw["HIDUKE"];

                        // Each date is recorded here before its timetable queries run, so
                        // NitteiList lists every date even if its timetable tables come back
                        // empty.
                        DataRow nitteiWorkDrw = nitteiWorkDtb.NewRow();
                        nitteiWorkDrw["Key"] = strKeyHiduke;
                        nitteiWorkDrw["Value"] = nitteiDrw["HIDUKE_DISP"];
                        nitteiWorkDtb.Rows.Add(nitteiWorkDrw);

                        // 種目別のHashtable
                        Hashtable htbSyumoku = new Hashtable();

                        // 種目名（正式種目＋'a'）
                        foreach (string strShumoku in Module.ComDef.CNST_ARY_SHUMOKU)
                        {
                            // 性別別のHashtable
                            Hashtable htbSeibetsu = new Hashtable();

                            // 性別名（正式性別＋'a'）
                            foreach (string strSeibetsu in Module.ComDef.CNST_ARY_SEIBETSU)
                            {
                                // 競技結果情報取得用
                                SqlCommand timeTableCmd = cnn.CreateCommand();
                                // A command is created for each combination on the open
                                // connection; its parameters are the tournament number, the date
                                // key and the two keys after replacement.
                                timeTableCmd.CommandType = CommandType.StoredProcedure;
                                timeTableCmd.CommandText = "TimeTableList_smh";
                                timeTableCmd.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                                timeTableCmd.Parameters.AddWithValue("@HIDUKE", strKeyHiduke);
                                // Every 'a' in the key is replaced with '%' before it reaches the
                                // stored procedure; for example the key 'a' is sent as '%'. The
                                // Hashtable keys below keep the unreplaced value.
                                timeTableCmd.Parameters.AddWithValue("@SYUMOKU", strShumoku.Replace('a', '%'));
                                timeTableCmd.Parameters.AddWithValue("@SEIBETUNO", strSeibetsu.Replace('a', '%'));

                                // 競技結果情報取得
                                DataTable timeTableDtb = new DataTable("TimeTable");

                                // 情報埋め込み用
                                SqlDataAdapter timeTableDap = new SqlDataAdapter(timeTableCmd);
                                // One query runs for each date, event key and gender key, so 2
                                // dates with 5 event keys and 3 gender keys make 30 calls.
                                timeTableDap.Fill(timeTableDtb);

                                // A fresh work table is needed for every combination because a
                                // DataTable can belong to only one DataSet; all columns are
                                // strings, and the name TimeTable is what OutputJson uses to find
                                // it.
                                DataTable timeTableWorkDtb = new DataTable("TimeTable");
                                timeTableWorkDtb.Columns.Add("No", typeof(string));
                                timeTableWorkDtb.Columns.Add("KaishiJikan", typeof(string));
                                timeTableWorkDtb.Columns.Add("ShoushuJikan", typeof(string));
                                timeTableWorkDtb.Columns.Add("KyogiBasho", typeof(string));
                                timeTableWorkDtb.Columns.Add("KyogiMei", typeof(string));
                                timeTableWorkDtb.Columns.Add("Round", typeof(string));
                                timeTableWorkDtb.Columns.Add("Kumi", typeof(string));
                                timeTableWorkDtb.Columns.Add("Chakudori", typeof(string));
                                timeTableWorkDtb.Columns.Add("RollCall", typeof(string));
                                timeTableWorkDtb.Columns.Add("KyogiKekka", typeof(string));
                                timeTableWorkDtb.Columns.Add("Kumiwake", typeof(string));
                                timeTableWorkDtb.Columns.Add("KumiwakeFlg", typeof(string));
                                timeTableWorkDtb.Columns.Add("LinkRound", typeof(string));
                                timeTableWorkDtb.Columns.Add("LinkKumi", typeof(string));
                                timeTableWorkDtb.Columns.Add("KekkaFlg", typeof(string));
                                timeTableWorkDtb.Columns.Add("Host", typeof(string));

                                timeTableWorkDtb.Columns.Add("KyogiKekkaInputFlg", typeof(string));

                                //競技数分繰り返し
                                foreach (DataRow timeTableDrw in timeTableDtb.Rows)
                                {
                                    DataRow drwNew = timeTableWorkDtb.NewRow();

                                    // ラウンドの名称に種目が付いていれば削除
                                    string strKyogiMei = Module.ComFunc.CutKyogiMei((string)timeTableDrw["KYOGIMEI"]);
                                    // ラウンド名から競技名を取得する。

                                    // 全済みかどうか
                                    string strKumiwakeFlg = "0";
                                    // object.Equals compares the stored string by value; a DBNull
                                    // or any other text leaves the flag at '0'.
                                    if (object.Equals("全済", timeTableDrw["KUMIWAKEFLG"]))
                                    {
                                        strKumiwakeFlg = "1";
                                    }

                                    // リンクリンクキー
                                    string strLinkRoundKey = "";

                                    //ラウンド結果キー
                                    string strRoundKekkaKey = (string)timeTableDrw["KEKKAFLG"];
                                    // KEKKAFLG must be a non-null string with at least seven
                                    // '-'-separated parts; index 5 feeds strRoundShumoku and index
                                    // 6 feeds strRoundBasyuBetu, and fewer parts throw
                                    // IndexOutOfRangeException.
                                    string[] strRoundKekkaKeys = strRoundKekkaKey.Split('-');
                                    //種目
                                    string strRoundShumoku = strRoundKekkaKeys[5];
                                    //場種別
                                    string strRoundBasyuBetu = strRoundKekkaKeys[6];

                                    // Segment 6 picks the link: '1', '2', '3', '4', '8' or '12'
                                    // give a track page, TrackB when segment 5 is '4' and TrackA
                                    // otherwise; '5' and '6' give LeapA and LeapB, '7' gives
                                    // Throwing, and any other value leaves the link empty. The
                                    // same tests choose the writer in OutputResult, so keep the
                                    // two in step.
                                    if (String.Equals("1", strRoundBasyuBetu)
                                            || String.Equals("2", strRoundBasyuBetu)
                                            || String.Equals("3", strRoundBasyuBetu)
                                            || String.Equals("4", strRoundBasyuBetu)
                                            || String.Equals("8", strRoundBasyuBetu)
                                            || String.Equals("12", strRoundBasyuBetu))
                                    {
                                        //トラック
                                        if (String.Equals("4", strRoundShumoku))
                                        {
                                            // Example: date key D and KEKKAFLG K with segment 6
                                            // '1' and segment 5 '4' give
                                            // './result/track/D_K_ResultTrackB.html'.
                                            strLinkRoundKey = "./result/track/" + strKeyHiduke + "_" + strRoundKekkaKey + "_ResultTrackB.html";
                                        }
                                        else
                                        {
                                            strLinkRoundKey = "./result/track/" + strKeyHiduke + "_" + strRoundKekkaKey + "_ResultTrackA.html";
                                        }
                                    }
                                    else if (String.Equals("5", strRoundBasyuBetu))
                                    {
                                        //跳躍Ａ
                                        strLinkRoundKey = "./result/leap/" + strKeyHiduke + "_" + strRoundKekkaKey + "_ResultLeapA.html";
                                    }
                                    else if (String.Equals("6", strRoundBasyuBetu))
                                    {
                                        //跳躍Ｂ
                                        strLinkRoundKey = "./result/leap/" + strKeyHiduke + "_" + strRoundKekkaKey + "_ResultLeapB.html";
                                    }
                                    else if (String.Equals("7", strRoundBasyuBetu))
                                    {
                                        //投てき
                                        strLinkRoundKey = "./result/throwing/" + strKeyHiduke + "_" + strRoundKekkaKey + "_ResultThrowing.html";
                                    }

                                    // Columns are copied from the stored procedure row; NUMBER,
                                    // KAISI, SYOSYU and the other source names must exist in its
                                    // result set or the indexer throws.
                                    drwNew["No"] = timeTableDrw["NUMBER"];
                                    drwNew["KaishiJikan"] = timeTableDrw["KAISI"];
                                    drwNew["ShoushuJikan"] = timeTableDrw["SYOSYU"];
                                    drwNew["KyogiBasho"] = timeTableDrw["BASYO"];
                                    drwNew["KyogiMei"] = strKyogiMei;
                                    drwNew["Round"] = timeTableDrw["ROUNDMEI"];
                                    drwNew["Kumi"] = timeTableDrw["KUMINO"];
                                    drwNew["Chakudori"] = timeTableDrw["TYAKUDORI"];
                                    drwNew["RollCall"] = timeTableDrw["ROLLCALLFLG"];
                                    drwNew["KyogiKekka"] = timeTableDrw["RESULT"];
                                    drwNew["Kumiwake"] = timeTableDrw["KUMIWAKEFLG"];
                                    drwNew["KumiwakeFlg"] = strKumiwakeFlg;
                                    drwNew["LinkRound"] = strLinkRoundKey;
                                    // Appends the group anchor: link L and KUMINO 3 give
                                    // 'L#kumi_3'; with an empty link the value is just '#kumi_3',
                                    // and a DBNull KUMINO adds nothing after 'kumi_'.
                                    drwNew["LinkKumi"] = (strLinkRoundKey + "#kumi_" + timeTableDrw["KUMINO"]);
                                    drwNew["KekkaFlg"] = strRoundKekkaKey;
                                    drwNew["Host"] = timeTableDrw["HOST"];

                                    // 競技結果が全て入力中かどうかのフラグ
                                    string strKyogiKekkaInputFlg = "0";
                                    // The flag becomes '1' only for a non-empty RESULT that is
                                    // none of the six listed statuses; a DBNull RESULT converts to
                                    // an empty string and gives '0', and '確定' also gives '0'.
                                    if (!timeTableDrw["RESULT"].ToString().Equals("確定")
                                        && !timeTableDrw["RESULT"].ToString().Equals("全済")
                                        && !timeTableDrw["RESULT"].ToString().Equals("審議中")
                                        && !timeTableDrw["RESULT"].ToString().Equals("入力中")
                                        && !timeTableDrw["RESULT"].ToString().Equals("ﾍﾞｽﾄ8")
                                        && !timeTableDrw["RESULT"].ToString().Equals("準決")
                                        && !string.IsNullOrEmpty(timeTableDrw["RESULT"].ToString()))
                                    {
                                        strKyogiKekkaInputFlg = "1";
                                    }
                                    drwNew["KyogiKekkaInputFlg"] = strKyogiKekkaInputFlg;

                                    // 出力情報HashtableのValueを取得、なければ初期化して生成
                                    Hashtable htbOutputData = null;
                                    Hashtable htbKumiShoshuJikan = null;

                                    // Entries persist across calls until ClearPHtbOutputInfo, so a
                                    // key seen in an earlier run keeps its OutputFlg and only has
                                    // its group times refreshed.
                                    if (PHtbOutputInfo.ContainsKey(strRoundKekkaKey))
                                    {
                                        htbOutputData = (Hashtable)PHtbOutputInfo[strRoundKekkaKey];
                                        htbKumiShoshuJikan = (Hashtable)htbOutputData["KumiShoshuJikan"];
                                    }
                                    else
                                    {
                                        // A new key starts with OutputFlg false so OutputResult
                                        // will write it once; the inner table is held by reference
                                        // in the entry, so filling it below fills the entry.
                                        htbKumiShoshuJikan = new Hashtable();
                                        htbOutputData = new Hashtable();
                                        htbOutputData.Add("OutputFlg", false);
                                        htbOutputData.Add("KumiShoshuJikan", htbKumiShoshuJikan);
                                        PHtbOutputInfo.Add(strRoundKekkaKey, htbOutputData);
                                    }
                                    // 組終了時刻を保持
                                    if (htbKumiShoshuJikan.ContainsKey(drwNew["Kumi"]))
                                    {
                                        // Keyed by the Kumi value; a later row for the same group
                                        // overwrites the earlier time, including rows read in the
                                        // SyumokuBetsuList block further down, so the last row
                                        // read wins.
                                        htbKumiShoshuJikan[drwNew["Kumi"]] = drwNew["ShoushuJikan"];
                                    }
                                    else
                                    {
                                        htbKumiShoshuJikan.Add(drwNew["Kumi"], drwNew["ShoushuJikan"]);
                                    }

                                    // Only rows added here reach the JSON; a stored procedure
                                    // result with no rows leaves an empty table that still carries
                                    // its columns.
                                    timeTableWorkDtb.Rows.Add(drwNew);
                                }
                                // Wrapping in a DataSet gives OutputJson its lookup by table name;
                                // each combination is stored under 'Seibetsu_' plus its gender
                                // key, and a duplicate key in CNST_ARY_SEIBETSU would make Add
                                // throw.
                                DataSet timeTableDst = new DataSet();
                                timeTableDst.Tables.Add(timeTableWorkDtb);
                                htbSeibetsu.Add("Seibetsu_" + strSeibetsu, timeTableDst);
                            }
                            // Stored under 'Shumoku_' plus the event key, so the key 'a' becomes
                            // 'Shumoku_a', the entry OutputJson reads.
                            htbSyumoku.Add("Shumoku_" + strShumoku, htbSeibetsu);
                        }
                        htbTimeTable.Add(strKeyHiduke, htbSyumoku);
                    }

                    #region 各種JSONファイル出力用データ

                    //=========================================================
                    // 各種存在確認
                    //=========================================================
                    //タイムレース
                    string strTimeraceFlg = "0";
                    // Each of the three existence checks below sets its flag to '1' when its
                    // stored procedure returns at least one row and leaves '0' for an empty
                    // result.
                    SqlCommand cmdTimerace = cnn.CreateCommand();
                    cmdTimerace.CommandType = CommandType.StoredProcedure;
                    cmdTimerace.CommandText = "TimeraceList";
                    cmdTimerace.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                    DataTable timeraceDtb = new DataTable();
                    SqlDataAdapter dapTimerace = new SqlDataAdapter(cmdTimerace);
                    dapTimerace.Fill(timeraceDtb);
                    if (timeraceDtb.Rows.Count > 0)
                    {
                        strTimeraceFlg = "1";
                    }

                    //混成
                    string strKonseiFlg = "0";
                    SqlCommand cmdKonsei = cnn.CreateCommand();
                    cmdKonsei.CommandType = CommandType.StoredProcedure;
                    cmdKonsei.CommandText = "KonseiKyogi";
                    cmdKonsei.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                    DataTable konseiDtb = new DataTable();
                    SqlDataAdapter dapKonsei = new SqlDataAdapter(cmdKonsei);
                    dapKonsei.Fill(konseiDtb);
                    if (konseiDtb.Rows.Count > 0)
                    {
                        strKonseiFlg = "1";
                    }

                    //対抗戦
                    string strTaikouFlg = "0";
                    SqlCommand cmdTaikou = cnn.CreateCommand();
                    cmdTaikou.CommandType = CommandType.StoredProcedure;
                    cmdTaikou.CommandText = "TaikouSyukei";
                    cmdTaikou.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                    DataTable taikouDtb = new DataTable();
                    SqlDataAdapter dapTaikou = new SqlDataAdapter(cmdTaikou);
                    dapTaikou.Fill(taikouDtb);
                    if (taikouDtb.Rows.Count > 0)
                    {
                        strTaikouFlg = "1";
                    }

                    //表彰者種目名
                    Hashtable htbSyumokuBetsu = new Hashtable();
                    // Distinct KyogiMei values from SyumokuBetsuList in first-seen order, returned
                    // as KyogiList.
                    List<string> lstKyogi_Key = new List<string>();

                    SqlCommand cmdSyumokuBetsu = cnn.CreateCommand();
                    cmdSyumokuBetsu.CommandType = CommandType.StoredProcedure;
                    cmdSyumokuBetsu.CommandText = "SyumokuBetsuList";
                    cmdSyumokuBetsu.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());

                    DataTable syumokuBetsuDtb = new DataTable("SyumokuBetsu");
                    SqlDataAdapter dapSyumokuBetsu = new SqlDataAdapter(cmdSyumokuBetsu);
                    dapSyumokuBetsu.Fill(syumokuBetsuDtb);

                    // Same columns and rules as the per-date work table, but built once for the
                    // whole tournament, so each link takes its date from the row's own HIDUKE
                    // instead of the loop key.
                    DataTable syumokuBetsuWorkDtb = new DataTable("SyumokuBetsu");
                    syumokuBetsuWorkDtb.Columns.Add("No", typeof(string));
                    syumokuBetsuWorkDtb.Columns.Add("KaishiJikan", typeof(string));
                    syumokuBetsuWorkDtb.Columns.Add("ShoushuJikan", typeof(string));
                    syumokuBetsuWorkDtb.Columns.Add("KyogiBasho", typeof(string));
                    syumokuBetsuWorkDtb.Columns.Add("KyogiMei", typeof(string));
                    syumokuBetsuWorkDtb.Columns.Add("Round", typeof(string));
                    syumokuBetsuWorkDtb.Columns.Add("Kumi", typeof(string));
                    syumokuBetsuWorkDtb.Columns.Add("Chakudori", typeof(string));
                    syumokuBetsuWorkDtb.Columns.Add("RollCall", typeof(string));
                    syumokuBetsuWorkDtb.Columns.Add("KyogiKekka", typeof(string));
                    syumokuBetsuWorkDtb.Columns.Add("Kumiwake", typeof(string));
                    syumokuBetsuWorkDtb.Columns.Add("KumiwakeFlg", typeof(string));
                    syumokuBetsuWorkDtb.Columns.Add("LinkRound", typeof(string));
                    syumokuBetsuWorkDtb.Columns.Add("LinkKumi", typeof(string));
                    syumokuBetsuWorkDtb.Columns.Add("KekkaFlg", typeof(string));
                    syumokuBetsuWorkDtb.Columns.Add("Host", typeof(string));
                    syumokuBetsuWorkDtb.Columns.Add("KyogiKekkaInputFlg", typeof(string));

                    //競技数分繰り返し
                    foreach (DataRow syumokuBetsuDrw in syumokuBetsuDtb.Rows)
                    {
                        // KYOGIMEI must be a non-null string here too; the CutKyogiMei result is
                        // stored in the row and also feeds KyogiList.
                        DataRow drwNew = syumokuBetsuWorkDtb.NewRow();
                        //ラウンドの名称に種目が付いていれば削除
                        string strKyogiMei = Module.ComFunc.CutKyogiMei((string)syumokuBetsuDrw["KYOGIMEI"]);
                        //ラウンド名から競技名を取得する。

                        //全済みかどうか
                        string strKumiwakeFlg = "0";
                        if (object.Equals("全済", syumokuBetsuDrw["KUMIWAKEFLG"]))
                        {
                            strKumiwakeFlg = "1";
                        }

                        //リンクリンクキー
                        string strLinkRoundKey = "";
                        //日付
                        string strRoundHiduke = (string)syumokuBetsuDrw["HIDUKE"];
                        //ラウンド結果キー
                        string strRoundKekkaKey = (string)syumokuBetsuDrw["KEKKAFLG"];
                        // The same seven-part KEKKAFLG requirement applies, and HIDUKE must also
                        // be a non-null string.
                        string[] strRoundKekkaKeys = strRoundKekkaKey.Split('-');
                        //種目
                        string strRoundShumoku = strRoundKekkaKeys[5];
                        //場種別
                        string strRoundBasyuBetu = strRoundKekkaKeys[6];

                        // Same link rules as in the per-date loop; keep both copies and
                        // OutputResult in step.
                        if (String.Equals("1", strRoundBasyuBetu)
                                || String.Equals("2", strRoundBasyuBetu)
                                || String.Equals("3", strRoundBasyuBetu)
                                || String.Equals("4", strRoundBasyuBetu)
                                || String.Equals("8", strRoundBasyuBetu)
                                || String.Equals("12", strRoundBasyuBetu))
                        {
                            //トラック
                            if (String.Equals("4", strRoundShumoku))
                            {
                                // Here the row's HIDUKE forms the file prefix: HIDUKE D and key K
                                // with segment 5 '4' give './result/track/D_K_ResultTrackB.html'.
                                strLinkRoundKey = "./result/track/" + strRoundHiduke + "_" + strRoundKekkaKey + "_ResultTrackB.html";
                            }
                            else
                            {
                                strLinkRoundKey = "./result/track/" + strRoundHiduke + "_" + strRoundKekkaKey + "_ResultTrackA.html";
                            }
                        }
                        else if (String.Equals("5", strRoundBasyuBetu))
                        {
                            //跳躍Ａ
                            strLinkRoundKey = "./result/leap/" + strRoundHiduke + "_" + strRoundKekkaKey + "_ResultLeapA.html";
                        }
                        else if (String.Equals("6", strRoundBasyuBetu))
                        {
                            //跳躍Ｂ
                            strLinkRoundKey = "./result/leap/" + strRoundHiduke + "_" + strRoundKekkaKey + "_ResultLeapB.html";
                        }
                        else if (String.Equals("7", strRoundBasyuBetu))
                        {
                            //投てき
                            strLinkRoundKey = "./result/throwing/" + strRoundHiduke + "_" + strRoundKekkaKey + "_ResultThrowing.html";
                        }

                        drwNew["No"] = syumokuBetsuDrw["NUMBER"];
                        drwNew["KaishiJikan"] = syumokuBetsuDrw["KAISI"];
                        drwNew["ShoushuJikan"] = syumokuBetsuDrw["SYOSYU"];
                        drwNew["KyogiBasho"] = syumokuBetsuDrw["BASYO"];
                        drwNew["KyogiMei"] = strKyogiMei;
                        drwNew["Round"] = syumokuBetsuDrw["ROUNDMEI"];
                        drwNew["Kumi"] = syumokuBetsuDrw["KUMINO"];
                        drwNew["Chakudori"] = syumokuBetsuDrw["TYAKUDORI"];
                        drwNew["RollCall"] = syumokuBetsuDrw["ROLLCALLFLG"];
                        drwNew["KyogiKekka"] = syumokuBetsuDrw["RESULT"];
                        drwNew["Kumiwake"] = syumokuBetsuDrw["KUMIWAKEFLG"];
                        drwNew["KumiwakeFlg"] = strKumiwakeFlg;
                        drwNew["LinkRound"] = strLinkRoundKey;
                        drwNew["LinkKumi"] = (strLinkRoundKey + "#kumi_" + syumokuBetsuDrw["KUMINO"]);
                        drwNew["KekkaFlg"] = strRoundKekkaKey;
                        drwNew["Host"] = syumokuBetsuDrw["HOST"];

                        // 競技結果が全て入力中かどうかのフラグ
                        string strKyogiKekkaInputFlg = "0";
                        // Same rule as above: '1' only for a non-empty RESULT outside the six
                        // listed statuses.
                        if (!syumokuBetsuDrw["RESULT"].ToString().Equals("確定")
                                && !syumokuBetsuDrw["RESULT"].ToString().Equals("全済")
                                && !syumokuBetsuDrw["RESULT"].ToString().Equals("審議中")
                                && !syumokuBetsuDrw["RESULT"].ToString().Equals("入力中")
                                && !syumokuBetsuDrw["RESULT"].ToString().Equals("ﾍﾞｽﾄ8")
                                && !syumokuBetsuDrw["RESULT"].ToString().Equals("準決")
                                && !string.IsNullOrEmpty(syumokuBetsuDrw["RESULT"].ToString()))
                        {
                            strKyogiKekkaInputFlg = "1";
                        }
                        drwNew["KyogiKekkaInputFlg"] = strKyogiKekkaInputFlg;

                        //リストに競技名が無い場合は追加
                        if (lstKyogi_Key.IndexOf(strKyogiMei) == -1)
                        {
                            // IndexOf is a linear scan, so the cost grows with rows times distinct
                            // names; a name already in the list is not added again.
                            lstKyogi_Key.Add(strKyogiMei);
                        }

                        // 出力情報HashtableのValueを取得、なければ初期化して生成
                        Hashtable htbOutputData = null;
                        Hashtable htbKumiShoshuJikan = null;

                        // Rows here also register or refresh PHtbOutputInfo, so a key that appears
                        // only in SyumokuBetsuList still gets an entry, and its group times
                        // override those set in the date loop.
                        if (PHtbOutputInfo.ContainsKey(strRoundKekkaKey))
                        {
                            htbOutputData = (Hashtable)PHtbOutputInfo[strRoundKekkaKey];
                            htbKumiShoshuJikan = (Hashtable)htbOutputData["KumiShoshuJikan"];
                        }
                        else
                        {
                            htbKumiShoshuJikan = new Hashtable();
                            htbOutputData = new Hashtable();
                            htbOutputData.Add("OutputFlg", false);
                            htbOutputData.Add("KumiShoshuJikan", htbKumiShoshuJikan);
                            PHtbOutputInfo.Add(strRoundKekkaKey, htbOutputData);
                        }
                        // 組終了時刻を保持
                        if (htbKumiShoshuJikan.ContainsKey(drwNew["Kumi"]))
                        {
                            htbKumiShoshuJikan[drwNew["Kumi"]] = drwNew["ShoushuJikan"];
                        }
                        else
                        {
                            htbKumiShoshuJikan.Add(drwNew["Kumi"], drwNew["ShoushuJikan"]);
                        }

                        syumokuBetsuWorkDtb.Rows.Add(drwNew);
                    }
                    DataSet dstSyumokuBetsu = new DataSet();
                    dstSyumokuBetsu.Tables.Add(syumokuBetsuWorkDtb);
                    htbSyumokuBetsu.Add("SyumokuBetsu", dstSyumokuBetsu);
                    #endregion

                    //Return値の作成
                    rtnHtbTimeTable.Add("NitteiList", nitteiWorkDtb);
                    // KyogiList holds the List object itself, and the per-date, per-event and
                    // per-gender tables sit under TimeTableList, which OutputJson walks.
                    rtnHtbTimeTable.Add("KyogiList", lstKyogi_Key);
                    rtnHtbTimeTable.Add("TimeTableList", htbTimeTable);
                    rtnHtbTimeTable.Add("SyumokuBetsuList", syumokuBetsuWorkDtb);
                    // The three flags are the strings '0' or '1', not booleans.
                    rtnHtbTimeTable.Add("TimeraceFlg", strTimeraceFlg);
                    rtnHtbTimeTable.Add("KonseiFlg", strKonseiFlg);
                    rtnHtbTimeTable.Add("TaikouFlg", strTaikouFlg);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return rtnHtbTimeTable;

        }

        /// <summary>
        /// 結果競技のファイルを出力する
        /// </summary>
        /// <param name="p_TaikaiInfo">大会情報クラス</param>
        /// <param name="p_CommentInfo">コメント情報クラス</param>
        /// <param name="p_strKeyHiduke">キー日付</param>
        /// <param name="p_strKekkaFlg">タイムテーブルからの結果フラグ</param>
        /// <param name="p_strKyogiMei">タイムテーブルからの競技名</param>
        /// <param name="p_strRound">タイムテーブルからのラウンド</param>
        /// <param name="p_strChakudori">タイムテーブルからの着取り</param>
        /// <param name="p_bolForcedFlg">常に更新するか True：常に更新、False：変更箇所のみ更新</param>
        public void OutputResult(Module.TaikaiInfo p_TaikaiInfo, Module.CommentInfo p_CommentInfo, string p_strKeyHiduke, string p_strKekkaFlg, string p_strKyogiMei, string p_strRound, string p_strChakudori, bool p_bolForcedFlg = false)
        {
            try
            {
                // The key must have been registered by GetData in this or an earlier run; an
                // unknown KekkaFlg gives a null entry and the OutputFlg read throws
                // NullReferenceException, which OutputJson logs per row.
                Hashtable htbOutputData = (Hashtable)PHtbOutputInfo[p_strKekkaFlg];
                // Once a key's OutputFlg is true nothing is written for it again, whatever
                // p_bolForcedFlg says, until ClearPHtbOutputInfo replaces the table.
                if (!(bool)htbOutputData["OutputFlg"])
                {
                    string strRoundKekkaKey = p_strKekkaFlg;
                    // Segments 5 and 6 of the key choose the writer with the same tests used to
                    // build LinkRound in GetData.
                    string[] strRoundKekkaKeys = strRoundKekkaKey.Split('-');
                    //種目
                    string strRoundShumoku = strRoundKekkaKeys[5];
                    //場種別
                    string strRoundBasyuBetu = strRoundKekkaKeys[6];

                    if (String.Equals("1", strRoundBasyuBetu)
                            || String.Equals("2", strRoundBasyuBetu)
                            || String.Equals("3", strRoundBasyuBetu)
                            || String.Equals("4", strRoundBasyuBetu)
                            || String.Equals("8", strRoundBasyuBetu)
                            || String.Equals("12", strRoundBasyuBetu))
                    {
                        //トラック
                        if (String.Equals("4", strRoundShumoku))
                        {
                            // トラック・フィールド競技（Ｂタイプ）
                            JsonResultTrackB aJsonResultTrackB = new JsonResultTrackB(ref this.PLogOutput);
                            // Each writer is a new instance that shares this logger and gets the
                            // group end-time table collected in GetData for this key.
                            aJsonResultTrackB.OutputJson(p_TaikaiInfo, p_CommentInfo, p_strKeyHiduke, p_strKekkaFlg, p_strKyogiMei, p_strRound, p_strChakudori, (Hashtable)htbOutputData["KumiShoshuJikan"], p_bolForcedFlg);
                        }
                        else
                        {
                            // トラック・フィールド競技（Ａタイプ）
                            JsonResultTrackA aJsonResultTrackA = new JsonResultTrackA(ref this.PLogOutput);
                            aJsonResultTrackA.OutputJson(p_TaikaiInfo, p_CommentInfo, p_strKeyHiduke, p_strKekkaFlg, p_strKyogiMei, p_strRound, p_strChakudori, (Hashtable)htbOutputData["KumiShoshuJikan"], p_bolForcedFlg);
                        }
                    }
                    else if (String.Equals("5", strRoundBasyuBetu))
                    {
                        // 跳躍（Ａタイプ）
                        JsonResultLeapA aJsonResultLeapA = new JsonResultLeapA(ref this.PLogOutput);
                        aJsonResultLeapA.OutputJson(p_TaikaiInfo, p_CommentInfo, p_strKeyHiduke, p_strKekkaFlg, p_strKyogiMei, p_strRound, p_strChakudori, (Hashtable)htbOutputData["KumiShoshuJikan"], p_bolForcedFlg);

                    }
                    else if (String.Equals("6", strRoundBasyuBetu))
                    {
                        // 跳躍（Ｂタイプ）
                        JsonResultLeapB aJsonResultLeapB = new JsonResultLeapB(ref this.PLogOutput);
                        aJsonResultLeapB.OutputJson(p_TaikaiInfo, p_CommentInfo, p_strKeyHiduke, p_strKekkaFlg, p_strKyogiMei, p_strRound, p_strChakudori, (Hashtable)htbOutputData["KumiShoshuJikan"], p_bolForcedFlg);
                    }
                    else if (String.Equals("7", strRoundBasyuBetu))
                    {
                        // 投てき
                        JsonResultThrowing aJsonResultThrowing = new JsonResultThrowing(ref this.PLogOutput);
                        // If the chosen writer throws, the flag assignment below is skipped, so
                        // the round stays pending and is tried again on the next run; a segment 6
                        // value that matches no branch writes nothing yet still marks the key as
                        // done.
                        aJsonResultThrowing.OutputJson(p_TaikaiInfo, p_CommentInfo, p_strKeyHiduke, p_strKekkaFlg, p_strKyogiMei, p_strRound, p_strChakudori, (Hashtable)htbOutputData["KumiShoshuJikan"], p_bolForcedFlg);
                    }

                    // 出力フラグをOnにする。これ以降ここの処理は通らない。
                    htbOutputData["OutputFlg"] = true;
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
        }
    }
}
