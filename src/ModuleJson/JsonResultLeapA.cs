/*
 * Builds one JSON document for a height-jump style results page and copies a matching HTML page
 * next to it. The hyphen-separated result key gives the event, round, heat count and kinds, and
 * these feed a series of stored procedures over one shared SQL connection. Those procedures supply
 * the qualifying mark for the subtitle, a list of display options, and each heat's status, attempt
 * headers and ranked athletes. Ranked rows are fetched once per option, per heat and per sort
 * kind, and every athlete gets a further detail query. Comment codes found along the way become
 * one legend string, and record flag "2" adds an event list. Everything goes into one Hashtable,
 * which is written out only after all database work has succeeded.
 */
using Microsoft.VisualBasic;
using System;
using System.Collections;
using System.Data;
using System.Linq;
using DRANERIO.DRANERIO.Module;

namespace DRANERIO.DRANERIO.ModuleJson
{
    /// <summary>
    /// Turns one result key into a JSON file for the leap results page; each call runs on its own
    /// and keeps no state between calls apart from the stored logger.
    /// </summary>
    public class JsonResultLeapA
    {
        private Logger PLogOutput;

        /// <summary>
        /// The constructor only keeps the logger reference it is given; the ref modifier does not
        /// tie this object to the caller's variable afterwards.
        /// </summary>
        public JsonResultLeapA(ref Logger p_LogOutput)
        {
            PLogOutput = p_LogOutput;
        }

        /// <summary>
        /// p_strKekkaFlg is a hyphen-separated key with at least eight parts. Part 1 is the event,
        /// 2 the round, 3 the sub number, 4 the heat count, 5 the event kind, 6 the sub kind, 7
        /// the record (rekidai) flag, and an optional part 8 is the second sub kind. With fewer
        /// than eight parts the index reads below throw.
        /// </summary>
        public void OutputJson(
            TaikaiInfo p_TaikaiInfo,
            CommentInfo p_CommentInfo,
            string p_strKeyHiduke,
            string p_strKekkaFlg,
            string p_strKyogiMei,
            string p_strRound,
            string p_strChakudori,
            Hashtable p_htbKumiShoshuJikan,
            bool p_bolForcedFlg = false
            )
        {
            // The outer try and the two inner ones only rethrow, so every failure, from a short
            // key to a database or file error, goes to the caller unchanged.
            try
            {
                // The root object of the JSON. Each fixed key is added exactly once, because
                // Hashtable.Add throws on a duplicate; the per-option "ResultInfo" keys are
                // guarded with ContainsKey further down.
                Hashtable htbJsonList = new Hashtable();

                #region DB接続
                try
                {
                    // One connection serves every stored procedure below and is closed when the
                    // using block ends. For this reason all commands must be created and filled
                    // inside this block.
                    using (System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(ComFunc.GetConnectionString()))
                    {
                        conn.Open();

                        // 結果通知情報の取得

                        //結果通知の内容から検索

                        string[] strKekkaKeys = p_strKekkaFlg.Split('-');
                        // The parts are read by position, so their order matters: index 1 is the
                        // event, 2 the round, 3 the sub number, 4 the heat count, 5 the event
                        // kind, 6 the sub kind and 7 the record flag.
                        string strKyogiNo = strKekkaKeys[1];
                        string strRoundNo = strKekkaKeys[2];
                        string strSubNo = strKekkaKeys[3];
                        string strSyumokuKubun = strKekkaKeys[5];
                        string strKumiCnt = strKekkaKeys[4];
                        string strRekidaiFlg = strKekkaKeys[7];
                        string strSubKbn1 = strKekkaKeys[6];
                        // A key with only eight parts has no second sub kind, so "0" is sent to
                        // the qualifying-mark query in its place.
                        string strSubKbn2 = "0";
                        if (strKekkaKeys.Length >= 9)
                        {
                            strSubKbn2 = strKekkaKeys[8];
                        }

                        htbJsonList.Add("KyogiNo", strKyogiNo);
                        htbJsonList.Add("SubNo", strSubNo);
                        // The detail key is the meet number, the event number and a trailing
                        // hyphen, so meet 5 and event 12 give "5-12-".
                        string strDetailKey = p_TaikaiInfo.GetPTaikaino() + "-" + strKyogiNo + "-";
                        htbJsonList.Add("DetailKey", strDetailKey);
                        // The page title puts the formatted key date inside full-width brackets
                        // after the fixed label.
                        htbJsonList.Add("Title", "結果一覧（" + ComFunc.FormatDate(p_strKeyHiduke) + "）");

                        //通過記録を取得*************************************

                        System.Data.SqlClient.SqlCommand mCommand = conn.CreateCommand();

                        mCommand.CommandType = CommandType.StoredProcedure;
                        // Reads the qualifying mark for this event, round and sub number, narrowed
                        // by both sub kinds.
                        mCommand.CommandText = "TukaKiroku_smh";

                        mCommand.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                        mCommand.Parameters.AddWithValue("@KYOGINO", strKyogiNo);
                        mCommand.Parameters.AddWithValue("@ROUNDNO", strRoundNo);
                        mCommand.Parameters.AddWithValue("@SUBNO", strSubNo);
                        mCommand.Parameters.AddWithValue("@SUBSYUMOKUKUBUN", strSubKbn1);
                        mCommand.Parameters.AddWithValue("@SUBKIROKUKUBUN", strSubKbn2);

                        DataTable dtbTukaKiroku = new DataTable();

                        System.Data.SqlClient.SqlDataAdapter sda = new System.Data.SqlClient.SqlDataAdapter(mCommand);
                        sda.Fill(dtbTukaKiroku);

                        // Only the first returned row is looked at. With no rows the subtitle is
                        // still written, as the event name, the round and a trailing space.
                        if (dtbTukaKiroku.Rows.Count > 0)
                        {

                            string strSubTitle = p_strKyogiMei + " " + p_strRound;

                            // A TUKAKIROKU of exactly "0.000" means no qualifying mark is shown,
                            // and only KIROKU is added to the text. Any other text, including "0",
                            // adds the mark.
                            if (!(String.Equals(dtbTukaKiroku.Rows[0]["TUKAKIROKU"].ToString(), "0.000")))
                            {
                                strSubTitle = strSubTitle + " 通過記録 " + dtbTukaKiroku.Rows[0]["KIROKU"].ToString();
                            }


                            htbJsonList.Add("SubTitle", strSubTitle);
                        }
                        else
                        {
                            htbJsonList.Add("SubTitle", p_strKyogiMei + " " + p_strRound + " ");
                        }

                        //********************************************

                        if (String.Equals(strSyumokuKubun, "8"))
                        {
                            htbJsonList.Add("TokutenFlg", "1");
                        }
                        else
                        {
                            htbJsonList.Add("TokutenFlg", "0");
                        }

                        //リストを取得*************************************
                        DataTable dtbComboList = new DataTable("ComboList");
                        dtbComboList.Columns.Add("ComboKey", typeof(string));
                        dtbComboList.Columns.Add("ComboValue", typeof(string));

                        DataRow dtrList0 = dtbComboList.NewRow();
                        dtrList0["ComboKey"] = "0";
                        dtrList0["ComboValue"] = "リザルトを表示";
                        dtbComboList.Rows.Add(dtrList0);


                        System.Data.SqlClient.SqlCommand mCommand2 = conn.CreateCommand();

                        mCommand2.CommandType = CommandType.StoredProcedure;
                        // Each returned row becomes one more option. EXTEND1 is its key, which is
                        // later passed as @EXE2FLG, and EXTEND2 is its label.
                        mCommand2.CommandText = "ResultJumpOfHeight_Ex2txt_smh";

                        mCommand2.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                        mCommand2.Parameters.AddWithValue("@KYOGINO", strKyogiNo);
                        mCommand2.Parameters.AddWithValue("@ROUNDNO", strRoundNo);
                        mCommand2.Parameters.AddWithValue("@SUBNO", strSubNo);

                        DataTable dtbList = new DataTable();

                        System.Data.SqlClient.SqlDataAdapter sda2 = new System.Data.SqlClient.SqlDataAdapter(mCommand2);
                        sda2.Fill(dtbList);
                        if (dtbList.Rows.Count > 0)
                        {
                            foreach (DataRow dtrList in dtbList.Rows)
                            {
                                DataRow drwList = dtbComboList.NewRow();
                                drwList["ComboKey"] = dtrList["EXTEND1"].ToString();
                                drwList["ComboValue"] = dtrList["EXTEND2"].ToString();
                                dtbComboList.Rows.Add(drwList);
                            }
                        }
                        // The same DataTable is stored in the JSON, so it holds the options in
                        // query order after the default.
                        htbJsonList.Add("ComboList", dtbComboList);
                        //*************************************

                        //リザルト情報を取得*************************************
                        Hashtable htbComentList = new Hashtable();

                        // "2" and "1" are the sort kinds passed to the ranking query. Every heat
                        // is queried once per kind, 内部確定優先 ("1") first and then 組状況優先
                        // ("2").
                        string strSortKumiJokyo = "2";
                        string strSortNaibuKakutei = "1";

                        // The order fixes the order of the queries and of the fill. Sort "1" is
                        // always processed first for each heat, then sort "2".
                        string[] strSorts = { strSortNaibuKakutei, strSortKumiJokyo };

                        // Each option gets a fresh ResultInfo table with one row per heat, and the
                        // table is stored under "ResultInfo" plus the option key.
                        foreach (DataRow dtrCombo in dtbComboList.Rows)
                        {
                            string strComboKey = dtrCombo["ComboKey"].ToString();

                            DataTable dtbResultInfo = new DataTable("ResultInfo");

                            dtbResultInfo.Columns.Add("Status", typeof(string));
                            dtbResultInfo.Columns.Add("ShoshuJikan", typeof(string));
                            // HeaderList and ResultList hold whole arrays and tables, not text, so
                            // the JSON writer has to nest them.
                            dtbResultInfo.Columns.Add("HeaderList", typeof(string[]));
                            dtbResultInfo.Columns.Add("ResultList", typeof(Hashtable));
                            dtbResultInfo.Columns.Add("Sort", typeof(string));

                            // int.Parse on the heat-count part runs on each pass; a count of "0"
                            // gives no heat rows, and a non-numeric part throws.
                            for (int intKumi = 1; intKumi <= int.Parse(strKumiCnt); intKumi++)
                            {
                                DataRow drwResultInfo = dtbResultInfo.NewRow();

                                string strKumiStatus = "";

                                System.Data.SqlClient.SqlCommand mCommand3 = conn.CreateCommand();

                                mCommand3.CommandType = CommandType.StoredProcedure;
                                // Reads the heat's flags. With no row the status stays empty, so
                                // the heat label is just the number, as in "3組 ".
                                mCommand3.CommandText = "ResultJumpOfHeight_Kinouflg";

                                mCommand3.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                                mCommand3.Parameters.AddWithValue("@KYOGINO", strKyogiNo);
                                mCommand3.Parameters.AddWithValue("@ROUNDNO", strRoundNo);
                                mCommand3.Parameters.AddWithValue("@SUBNO", strSubNo);
                                mCommand3.Parameters.AddWithValue("@KUMINO", intKumi);
                                mCommand3.Parameters.AddWithValue("@SYUMOKUKUBUN", strSyumokuKubun);

                                DataTable dtb2 = new DataTable();

                                System.Data.SqlClient.SqlDataAdapter sda3 = new System.Data.SqlClient.SqlDataAdapter(mCommand3);
                                sda3.Fill(dtb2);
                                if (dtb2.Rows.Count > 0)
                                {
                                    var row = dtb2.Rows[0];

                                    // The status text built from these six flags is what later
                                    // decides the row order. Only the value "確定" is tested for.
                                    strKumiStatus = ComFunc.GetKumiStatus(row["KYOGIFLG"].ToString(),
                                        row["KINOUFLG"].ToString(),
                                        row["ROLLCALLFLG"].ToString(),
                                        row["KHOST"].ToString(),
                                        row["RHOST"].ToString(),
                                        row["KUMIWAKEFLG"].ToString());
                                }

                                drwResultInfo["Status"] = intKumi + "組 " + strKumiStatus;
                                // Call times are looked up by the heat number as a string, such as
                                // "1". A missing entry is null and leaves only the label text.
                                drwResultInfo["ShoshuJikan"] = "招集完了時刻 " + p_htbKumiShoshuJikan[intKumi.ToString()];

                                Hashtable htbResultList = new Hashtable();
                                // Each heat row gets its own Hashtable, which maps each sort kind
                                // to its result table. Two adds can therefore never collide.
                                drwResultInfo["ResultList"] = htbResultList;
                                // The sort shown defaults to 組状況優先 ("2"). It switches to
                                // 内部確定優先 ("1") only when the heat's results are confirmed.
                                drwResultInfo["Sort"] = strSortKumiJokyo;

                                // The heat row is added before any of its cells below are filled.
                                // That still works, because later writes change the same DataRow
                                // object.
                                dtbResultInfo.Rows.Add(drwResultInfo);

                                for (int intSortList = 0; intSortList < strSorts.Length; intSortList++)
                                {
                                    // A new, empty result table is made and stored for both sort
                                    // kinds before any data is checked. A heat with no athletes
                                    // still has an empty table for each sort.
                                    DataTable dtbResult2 = new DataTable("ResultList");

                                    dtbResult2.Columns.Add("Shigi", typeof(string));
                                    dtbResult2.Columns.Add("No", typeof(string));
                                    dtbResult2.Columns.Add("Kyogisha", typeof(string));
                                    dtbResult2.Columns.Add("Shozoku", typeof(string));
                                    dtbResult2.Columns.Add("KirokuList", typeof(string[]));
                                    dtbResult2.Columns.Add("Kiroku", typeof(string));
                                    dtbResult2.Columns.Add("Jyuni", typeof(string));
                                    dtbResult2.Columns.Add("Tokuten", typeof(string));
                                    dtbResult2.Columns.Add("Comment", typeof(string));
                                    dtbResult2.Columns.Add("Biko", typeof(string));
                                    dtbResult2.Columns.Add("DnsFlg", typeof(string));

                                    htbResultList.Add(strSorts[intSortList], dtbResult2);

                                    bool bolUseKinou = false;

                                    // The default option never needs a check; any other option is
                                    // used for this heat only when the count query reports at
                                    // least one match.
                                    if (String.Equals(strComboKey, "0"))
                                    {
                                        bolUseKinou = true;
                                    }
                                    else
                                    {
                                        //該当する結果があるかどうかチェック

                                        System.Data.SqlClient.SqlCommand mCommand4 = conn.CreateCommand();

                                        mCommand4.CommandType = CommandType.StoredProcedure;
                                        mCommand4.CommandText = "ResultJumpOfHeight_Result_smh";

                                        mCommand4.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                                        mCommand4.Parameters.AddWithValue("@KYOGINO", strKyogiNo);
                                        mCommand4.Parameters.AddWithValue("@ROUNDNO", strRoundNo);
                                        mCommand4.Parameters.AddWithValue("@SUBNO", strSubNo);
                                        mCommand4.Parameters.AddWithValue("@KUMINO", intKumi);
                                        mCommand4.Parameters.AddWithValue("@EXE2FLG", strComboKey);

                                        DataTable dtb3 = new DataTable();

                                        System.Data.SqlClient.SqlDataAdapter sda4 = new System.Data.SqlClient.SqlDataAdapter(mCommand4);
                                        sda4.Fill(dtb3);

                                        // The count is read from the first row's CNT column. A
                                        // missing row or a zero count skips this option for this
                                        // heat, leaving its result tables empty.
                                        if (dtb3.Rows.Count > 0 && int.Parse(dtb3.Rows[0]["CNT"].ToString()) > 0)
                                        {
                                            bolUseKinou = true;
                                        }
                                    }

                                    if (bolUseKinou)
                                    {
                                        // The table is shared by all heats of one option, so it is
                                        // stored only on the first heat and sort that passes the
                                        // check. A non-default option that never passes leaves no
                                        // ResultInfo entry at all. If two options have the same
                                        // key, only the first option's table is stored.
                                        if (!htbJsonList.ContainsKey("ResultInfo" + dtrCombo["ComboKey"].ToString()))
                                        {
                                            htbJsonList.Add("ResultInfo" + dtrCombo["ComboKey"].ToString(), dtbResultInfo);
                                        }

                                        //記録ありフラグ
                                        int intHeaderCnt = 0;

                                        //デフォルトではfindfigを行わない。(SIG有無で決定)
                                        string strSigiFindFig = "0";

                                        System.Data.SqlClient.SqlCommand mCommand5 = conn.CreateCommand();

                                        mCommand5.CommandType = CommandType.StoredProcedure;
                                        // The attempt headers for this heat and option. Their
                                        // count also sets the length of each athlete's KirokuList
                                        // array.
                                        mCommand5.CommandText = "SigVal_smh";

                                        mCommand5.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                                        mCommand5.Parameters.AddWithValue("@KYOGINO", strKyogiNo);
                                        mCommand5.Parameters.AddWithValue("@ROUNDNO", strRoundNo);
                                        mCommand5.Parameters.AddWithValue("@SUBNO", strSubNo);
                                        mCommand5.Parameters.AddWithValue("@KUMINO", intKumi);
                                        mCommand5.Parameters.AddWithValue("@SYUMOKUKUBUN", strSyumokuKubun);
                                        mCommand5.Parameters.AddWithValue("@EXE2FLG", strComboKey);

                                        DataTable dtbHeader = new DataTable();

                                        System.Data.SqlClient.SqlDataAdapter sda5 = new System.Data.SqlClient.SqlDataAdapter(mCommand5);
                                        sda5.Fill(dtbHeader);

                                        // Each SIGIVAL becomes one header, in row order. With
                                        // three rows the header list has three entries and each
                                        // KirokuList has three slots.
                                        if (dtbHeader.Rows.Count > 0)
                                        {
                                            string[] arrHeader = new string[dtbHeader.Rows.Count];
                                            for (int intHeader = 0; intHeader < dtbHeader.Rows.Count; intHeader++)
                                            {
                                                var rowHeader = dtbHeader.Rows[intHeader];

                                                arrHeader[intHeader] = rowHeader["SIGIVAL"].ToString();

                                            }
                                            // This runs once for each sort kind, so the header
                                            // list from the second pass replaces the first. Both
                                            // passes use the same query inputs.
                                            drwResultInfo["HeaderList"] = arrHeader;
                                            intHeaderCnt = dtbHeader.Rows.Count;
                                        }
                                        else
                                        {
                                            drwResultInfo["HeaderList"] = null;
                                            intHeaderCnt = 0;
                                        }

                                        //通常以外は常にfindfigを行う。

                                        if (!(String.Equals(strComboKey, "0")))
                                        {
                                            // Any option other than "0" always asks the queries to
                                            // search attempts (試技).
                                            strSigiFindFig = "1";
                                        }

                                        System.Data.SqlClient.SqlCommand mCommand6 = conn.CreateCommand();

                                        mCommand6.CommandType = CommandType.StoredProcedure;
                                        // The ranking query is the only call that takes the sort
                                        // kind, so the two result tables of one heat can differ
                                        // only in row order.
                                        mCommand6.CommandText = "ResultJumpOfHeight_Juni_smh";

                                        mCommand6.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                                        mCommand6.Parameters.AddWithValue("@KYOGINO", strKyogiNo);
                                        mCommand6.Parameters.AddWithValue("@ROUNDNO", strRoundNo);
                                        mCommand6.Parameters.AddWithValue("@SUBNO", strSubNo);
                                        mCommand6.Parameters.AddWithValue("@KUMINO", intKumi);
                                        mCommand6.Parameters.AddWithValue("@EXE2FLG", strComboKey);
                                        mCommand6.Parameters.AddWithValue("@SIGIFINDFIG", strSigiFindFig);
                                        mCommand6.Parameters.AddWithValue("@SORTFLG", strSorts[intSortList]);

                                        DataTable dtbResult = new DataTable();

                                        System.Data.SqlClient.SqlDataAdapter sda6 = new System.Data.SqlClient.SqlDataAdapter(mCommand6);
                                        sda6.Fill(dtbResult);

                                        // With no ranked rows, the heat's ResultList cell is set
                                        // to null instead of holding the sort tables. A later sort
                                        // pass for the same heat does not put the Hashtable back.
                                        if (dtbResult.Rows.Count > 0)
                                        {

                                            // Confirmed heats keep the query order. Other heats
                                            // keep it too, unless the first row has no rank; then
                                            // every row is reordered by LANE.
                                            DataRow[] drwResults = null;

                                            //結果順表示の場合
                                            if (String.Equals(strKumiStatus, "確定"))
                                            {
                                                //テーブルのまま全件出力
                                                drwResults = dtbResult.Select();

                                                //結果順表示の場合は、順位順でソート
                                                drwResultInfo["Sort"] = strSortNaibuKakutei;
                                            }
                                            else
                                            {
                                                //テーブルをソートして出力
                                                var rowResult1 = dtbResult.Rows[0];

                                                //順位が無い(欠)の場合は、レーン順でソート
                                                if (String.IsNullOrEmpty(rowResult1["JYUNI"].ToString()))
                                                {
                                                    drwResults = dtbResult.Select("", "LANE");
                                                }
                                                else
                                                {
                                                    //テーブルのまま全件出力
                                                    drwResults = dtbResult.Select();
                                                }
                                            }

                                            // Each ranked row triggers one more query, keyed by
                                            // its LANE, for the athlete's details and per-attempt
                                            // marks.
                                            for (int intResult = 0; intResult < drwResults.Length; intResult++)
                                            {

                                                var row = drwResults[intResult];

                                                System.Data.SqlClient.SqlCommand mCommand7 = conn.CreateCommand();

                                                mCommand7.CommandType = CommandType.StoredProcedure;

                                                mCommand7.CommandText = "ResultJumpOfHeight_smh";


                                                mCommand7.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                                                mCommand7.Parameters.AddWithValue("@KYOGINO", strKyogiNo);
                                                mCommand7.Parameters.AddWithValue("@ROUNDNO", strRoundNo);
                                                mCommand7.Parameters.AddWithValue("@SUBNO", strSubNo);
                                                mCommand7.Parameters.AddWithValue("@KUMINO", intKumi);
                                                mCommand7.Parameters.AddWithValue("@LANE", row["LANE"].ToString());
                                                mCommand7.Parameters.AddWithValue("@SYUMOKUKUBUN", strSyumokuKubun);
                                                mCommand7.Parameters.AddWithValue("@EXE2FLG", strComboKey);
                                                mCommand7.Parameters.AddWithValue("@SIGIFINDFIG", strSigiFindFig);

                                                DataTable dtb4 = new DataTable();

                                                System.Data.SqlClient.SqlDataAdapter sda7 = new System.Data.SqlClient.SqlDataAdapter(mCommand7);
                                                sda7.Fill(dtb4);

                                                // An athlete whose detail query returns nothing is
                                                // left out of the output, even though they were in
                                                // the ranking.
                                                if (dtb4.Rows.Count > 0)
                                                {
                                                    DataRow drwResult2 = dtbResult2.NewRow();

                                                    dtbResult2.Rows.Add(drwResult2);

                                                    // Single values come from the detail query's first
                                                    // row. Its other rows supply only the attempt marks.
                                                    DataRow row2 = dtb4.Rows[0];

                                                    //得点を表示

                                                    string strTokuten = "";
                                                    if (String.Equals(strSyumokuKubun, "8"))
                                                    {
                                                        strTokuten = row2["EXTEND3"].ToString();
                                                    }

                                                    //同じ順位が2人以上存在する場合は同順位
                                                    string strBiko = "";
                                                    int intDojun = 0;
                                                    // The rows are compared by their rank from the
                                                    // ranking query (row), not the detail query. Each
                                                    // row counts itself, so a count of two or more means
                                                    // a shared rank. With ranks 1, 2, 2, 4, each of the
                                                    // two 2s gets 同順位, while 1 and 4 count only one.
                                                    // Empty ranks and "OP" never count.
                                                    for (int i = 0; i < drwResults.Length; i++)
                                                    {
                                                        DataRow row3 = drwResults[i];
                                                        if (!(String.IsNullOrEmpty(row["JYUNI"].ToString()))
                                                            && (!(String.Equals(row["JYUNI"].ToString(), "OP")))
                                                            && (String.Equals(row["JYUNI"].ToString(), row3["JYUNI"].ToString())))
                                                        {
                                                            intDojun = intDojun + 1;
                                                        }
                                                    }

                                                    if (intDojun >= 2)
                                                    {
                                                        strBiko = "同順位";
                                                    }

                                                    string strDnsFlg = "0";
                                                    // This runs after the tie check, so a DNS comment
                                                    // replaces 同順位 with 欠 and sets the DNS flag.
                                                    if (row2["RCOMMENT"].ToString().IndexOf("DNS") >= 0)
                                                    {
                                                        strDnsFlg = "1";
                                                        strBiko = "欠";
                                                    }
                                                    // Shigi takes the lane from the ranking row, not
                                                    // from the detail query.
                                                    drwResult2["Shigi"] = row["LANE"].ToString();
                                                    drwResult2["No"] = row2["NUMBER"].ToString();
                                                    drwResult2["Kyogisha"] = row2["KYOGISYAMEI"].ToString();
                                                    drwResult2["Shozoku"] = row2["SYOZOKUMEI"].ToString();
                                                    drwResult2["Kiroku"] = row2["KIROKU"].ToString();
                                                    drwResult2["Jyuni"] = row2["JYUNI"].ToString();
                                                    drwResult2["Tokuten"] = strTokuten;
                                                    drwResult2["Comment"] = row2["RCOMMENT"].ToString();
                                                    drwResult2["Biko"] = strBiko;
                                                    drwResult2["DnsFlg"] = strDnsFlg;

                                                    //コメントとは別に付帯情報があるかどうか
                                                    //付帯情報区分によって取得
                                                    string strAppendInfo = "";
                                                    // The setting is read from the options file again
                                                    // for every athlete. A value of "1" shows part of
                                                    // SEINEN, "2" shows GAKUNEN, and any other value
                                                    // shows nothing.
                                                    string strResultAppendInfo = ComIni.GetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Output", "ResultAppendInfo");

                                                    if (strResultAppendInfo.Equals("1"))
                                                    {
                                                        strAppendInfo = row2["SEINEN"].ToString();
                                                        // Only values longer than three characters are cut,
                                                        // to their third and fourth characters, so
                                                        // "12345678" gives "34". Shorter values are kept
                                                        // whole.
                                                        if (strAppendInfo.Length > 3)
                                                        {
                                                            strAppendInfo = strAppendInfo.Substring(2, 2);
                                                        }
                                                    }
                                                    else if (strResultAppendInfo.Equals("2"))
                                                    {
                                                        strAppendInfo = row2["GAKUNEN"].ToString();
                                                    }

                                                    if (!string.IsNullOrEmpty(strAppendInfo))
                                                    {
                                                        // Full-width brackets are added only when there is
                                                        // something to show. This keeps names free of empty
                                                        // brackets.
                                                        strAppendInfo = "（" + strAppendInfo + "）";
                                                    }
                                                    drwResult2["Kyogisha"] = drwResult2["Kyogisha"] + strAppendInfo;

                                                    // The array length comes from the header count, not
                                                    // from the detail rows. Each detail row's EXTEND1
                                                    // fills the slot at its own position, in row order.
                                                    if (0 < intHeaderCnt)
                                                    {
                                                        string[] arrKiroku = new string[intHeaderCnt];
                                                        for (int i = 0; i < dtb4.Rows.Count; i++)
                                                        {
                                                            DataRow row4 = dtb4.Rows[i];
                                                            arrKiroku[i] = row4["EXTEND1"].ToString();
                                                        }
                                                        drwResult2["KirokuList"] = arrKiroku;
                                                    }
                                                    else
                                                    {
                                                        // Without headers, the athlete's KirokuList is null
                                                        // rather than an empty array.
                                                        drwResult2["KirokuList"] = null;
                                                    }

                                                    if (!(String.IsNullOrEmpty(row2["RCOMMENT"].ToString())))
                                                    {
                                                        // RCOMMENT can hold several codes separated by
                                                        // commas. Each piece is looked up exactly as split,
                                                        // with no trimming. A code is added only if the
                                                        // comment table knows it and it has not been seen
                                                        // yet.
                                                        string[] strComments = row2["RCOMMENT"].ToString().Split(',');
                                                        for (int j = 0; j < strComments.Length; j++)
                                                        {
                                                            if (!(htbComentList.ContainsKey(strComments[j])) && p_CommentInfo.GetHtbComment().ContainsKey(strComments[j]))
                                                            {
                                                                htbComentList.Add(strComments[j], p_CommentInfo.GetHtbComment()[strComments[j]]);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            drwResultInfo["ResultList"] = null;
                                        }
                                    }
                                }
                            }
                        }

                        // The legend joins each collected entry's CommentSetsumei with "、".
                        // Hashtable enumeration order is not insertion order, so the order of the
                        // parts is not fixed. With no codes the legend is an empty string.
                        string strComentSetsumei = "";
                        foreach (string strKey in htbComentList.Keys)
                        {

                            if (!string.IsNullOrEmpty(strComentSetsumei)) strComentSetsumei = strComentSetsumei + "、";
                            strComentSetsumei = strComentSetsumei + ((Hashtable)htbComentList[strKey])["CommentSetsumei"];
                        }
                        htbJsonList.Add("CommentSetsumei", strComentSetsumei);

                        // Record flag "2" adds the list of events for the record (rekidai)
                        // section. Any other value writes null, so the page can tell there is no
                        // list.
                        if (String.Equals(strRekidaiFlg, "2"))
                        {

                            //リザルトを取得
                            System.Data.SqlClient.SqlCommand mCommand8 = conn.CreateCommand();

                            mCommand8.CommandType = CommandType.StoredProcedure;
                            // Lists the events tied to this event's record section. Each row is
                            // added with its event number and a shortened name.
                            mCommand8.CommandText = "RekidaKirokuGattai";

                            mCommand8.Parameters.AddWithValue("@TAIKAINO", p_TaikaiInfo.GetPTaikaino());
                            mCommand8.Parameters.AddWithValue("@KYOGINO", strKyogiNo);
                            mCommand8.Parameters.AddWithValue("@ROUNDNO", strRoundNo);
                            mCommand8.Parameters.AddWithValue("@SUBNO", strSubNo);

                            DataTable dtb5 = new DataTable();

                            System.Data.SqlClient.SqlDataAdapter sda8 = new System.Data.SqlClient.SqlDataAdapter(mCommand8);
                            sda8.Fill(dtb5);

                            //表示用の競技リスト作成
                            DataTable dtbKyogiList = new DataTable("RekidaiKyogiList");
                            dtbKyogiList.Columns.Add("KyogiNo", typeof(string));
                            dtbKyogiList.Columns.Add("KyogiMei", typeof(string));

                            // The table is placed in the JSON before it is filled. It is the same
                            // object, so the rows added below still appear in the output.
                            htbJsonList.Add("RekidaiKyogiList", dtbKyogiList);

                            foreach (DataRow dtrRow in dtb5.Rows)
                            {
                                // Names are shortened by CutKyogiMei before display, and the event
                                // number is passed through as text.
                                string strCutKyogiMei = ComFunc.CutKyogiMei(dtrRow["KYOGIMEI"].ToString());

                                DataRow dtrRow2 = dtbKyogiList.NewRow();
                                dtrRow2["KyogiNo"] = dtrRow["KYOGINO"].ToString();
                                dtrRow2["KyogiMei"] = strCutKyogiMei;

                                dtbKyogiList.Rows.Add(dtrRow2);
                            }
                        }
                        else
                        {
                            // The key is always present. It holds null when the record flag is
                            // anything but "2".
                            htbJsonList.Add("RekidaiKyogiList", null);

                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any database or key error is rethrown here, before the output step. Because
                    // of this, no JSON or HTML is written for a run that fails partway.
                    throw ex;
                }
                #endregion

                try
                {
                    // 出力
                    string strPath = "result/leap/";
                    // The file names combine the key date and the full result key. Date "D" and
                    // key "K" give "D_K_ResultLeapA.json" and "D_K_ResultLeapA.html" under
                    // result/leap/.
                    string strOut = p_strKeyHiduke + "_" + p_strKekkaFlg + "_";
                    ComFunc.OutputJson(htbJsonList, strPath, strOut + "ResultLeapA.json", p_bolForcedFlg);
                    // The fixed page template is copied once per result key, next to its JSON. The
                    // same forced flag is passed to both the write and the copy.
                    ComFunc.FileCopy(ComDef.CNST_PATH_BASE_HTML + "ResultLeap/ResultLeapA.html", ComFunc.GetPathSHtml() + strPath + strOut + "ResultLeapA.html", p_bolForcedFlg);
                }
                catch (Exception ex)
                {
                    // File output errors are passed to the caller like the database errors above.
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                // This outer catch rethrows whatever reaches it, so callers see every failure of
                // this method.
                throw ex;
            }
        }
    }
}
