/*
 * Produces the all-time records JSON for one meet. OutputJson runs the Rekidai_All stored
 * procedure once, groups its rows by KYOGINO and SABUNO into a Hashtable of entries, and fills
 * each entry's KirokuList table with COMMENTRYAKU, name, record, date and the name looked up for
 * COMMENTRYAKU in CommentInfo. The result is written under the key RekidaiKirokuList to
 * rekidai/RekidaiKirokuTaikou.json; no HTML page is copied. Start, success or error, and end are
 * logged, and the progress delegate is advanced by 2 in the finally block.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

using DRANERIO.DRANERIO.Module;

namespace DRANERIO.DRANERIO.ModuleJson
{
    //==========================================================================
    /// <summary>
    /// 「歴代記録（対抗戦）」
    /// </summary>
    //==========================================================================
    public class JsonRekidaiKirokuTaikou
    {
        // **********************************************************************
        // ==============================================================
        /// <summary>Logger用クラスの宣言</summary>
        private Logger PLogOutput;

        // プログレスバーを進行させるための変数
        public delegate void DelSetPgbOutput(int p_intProgress);
        // ラベルにメッセージを表示する
        public delegate void DelSetLblOutputFile(string p_strFileName);
        //==========================================================================
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="p_LogOutput">Logger用クラス</param>
        //==========================================================================
        public JsonRekidaiKirokuTaikou(ref Logger p_LogOutput)
        {
            // Stores the caller's Logger for the log entries written by OutputJson.
            PLogOutput = p_LogOutput;
        }
        //==========================================================================
        /// <summary>
        /// 「歴代記録(対抗戦)」
        /// 対象となるJSONファイルを作成する
        /// </summary>
        /// <param name="p_TaikaiInfo">大会情報</param>
        /// <param name="p_CommentInfo">コメント情報</param>
        /// <param name="p_pgbOutputTask">プログレスバー遷移イベント</param>
        /// <param name="p_pgbOutputFileTask">プログレスバー表示イベント</param>
        /// <param name="p_bolForcedFlg">強制出力フラグ</param>
        //==========================================================================
        public void OutputJson(
            TaikaiInfo            p_TaikaiInfo
          , CommentInfo           p_CommentInfo
          , DelSetPgbOutput       p_pgbOutputTask
          , DelSetLblOutputFile   p_pgbOutputFileTask
          , Boolean               p_bolForcedFlg = false
          )
        {
            // Failures from the query or the write are logged with ErrorLog by the outer catch and
            // then rethrown to the caller.
            try
            {
                // プログレスバーに出力中を表示
                p_pgbOutputFileTask("『歴代記録（対抗戦）』出力中");

                PLogOutput.OutputLog("「歴代記録（対抗戦）」" + "\t" + "出力開始");


                // --------------------------------------------------
                // JSONパラメータ
                // --------------------------------------------------
                Hashtable htbJsonParam = new Hashtable();


                // --------------------------------------------------
                // DBから歴代記録(対抗戦)
                // --------------------------------------------------
                try
                {
                    // DB検索
                    using ( SqlConnection cnDb = new SqlConnection( ComFunc.GetConnectionString() ) )
                    {
                        cnDb.Open();

                        SqlCommand cmdDb = cnDb.CreateCommand();
                        cmdDb.CommandType = CommandType.StoredProcedure;
                        // A single call returns every record row for the meet; the grouping is
                        // done below in code, not by further queries.
                        cmdDb.CommandText = "Rekidai_All";
                        cmdDb.Parameters.AddWithValue( "@TAIKAINO", p_TaikaiInfo.GetPTaikaino() );

                        // 実行結果をDataTableに格納
                        DataTable dtbResult = new DataTable();
                        SqlDataAdapter adapter = new SqlDataAdapter( cmdDb );
                        adapter.Fill( dtbResult );

                        // 競技番号&番組番号でグルーピング
                        DataTable dtb = null;
                        Hashtable htbRekidaiKirokuList = new Hashtable();
                        foreach( DataRow dr in dtbResult.Rows )
                        {
                            // The group key joins the two numbers with a hyphen, e.g. KYOGINO 12
                            // and SABUNO 3 give "12-3".
                            string strKey = dr[ "KYOGINO" ] + "-" + dr[ "SABUNO" ];

                            if( !htbRekidaiKirokuList.ContainsKey( strKey ) )
                            {
                                // A new table is made only for a key not seen yet; dtb keeps
                                // pointing at the table of the most recent new key, and each row
                                // below is added to that table.
                                dtb = new DataTable();
                                dtb.Columns.Add( "Shubetsu"   , typeof( string ) );
                                dtb.Columns.Add( "SenshuMei"  , typeof( string ) );
                                dtb.Columns.Add( "Kiroku"     , typeof( string ) );
                                dtb.Columns.Add( "Hizuke"     , typeof( string ) );
                                dtb.Columns.Add( "ShubetsuMei", typeof( string ) );

                                Hashtable htb = new Hashtable();
                                // KyogiMei is added as null and is not set anywhere in this
                                // method.
                                htb.Add( "KyogiMei"  , null );
                                htb.Add( "KirokuList", dtb );
                                htbRekidaiKirokuList.Add( strKey, htb );
                            }
                            DataRow newRow = dtb.NewRow();

                            string strKiroku = "";

                            // A null KIROKU stays an empty string; otherwise the column must hold
                            // a decimal, or the cast throws.
                            if( !dr.IsNull( "KIROKU" ) )
                            {
                                decimal decKiroku = ( decimal )dr["KIROKU"];
                                // G29 drops trailing zeros of the decimal, e.g. 12.340 becomes
                                // "12.34" and 10.00 becomes "10".
                                strKiroku = decKiroku.ToString( "G29" );
                            }

                            newRow["Shubetsu"]    = dr["COMMENTRYAKU"];
                            newRow["SenshuMei"]   = dr["SENSYUMEI"];
                            newRow["Kiroku"]      = strKiroku;
                            newRow["Hizuke"]      = dr["HIDUKE"];

                            // CommentInfoから名称取得
                            Hashtable htbComment     = p_CommentInfo.GetHtbComment();

                            // The lookup uses the COMMENTRYAKU value itself as the key; when it is
                            // absent, ShubetsuMei is left as DBNull.
                            if( htbComment.ContainsKey( dr["COMMENTRYAKU"] ) ) 
                            {
                                Hashtable htbCommentRow = ( Hashtable ) htbComment[ dr[ "COMMENTRYAKU" ] ];
                                // Each CommentInfo entry is itself a Hashtable; only its
                                // CommentMei value is taken.
                                newRow["ShubetsuMei"] = htbCommentRow[ "CommentMei" ];
                            }

                            dtb.Rows.Add( newRow );
                        }

                        // Stored as a Hashtable of group key to {KyogiMei, KirokuList}; with no
                        // result rows it is an empty Hashtable.
                        htbJsonParam.Add( "RekidaiKirokuList", htbRekidaiKirokuList );
                    }
                }
                catch( Exception e ){ throw e; }


                // --------------------------------------------------
                // JSONデータの出力
                // --------------------------------------------------
                try
                {
                    // Only the JSON file is written for this output, to the rekidai/ folder with
                    // the forced flag passed through.
                    ComFunc.OutputJson( htbJsonParam
                                    , "rekidai/"
                                    , "RekidaiKirokuTaikou.json"
                                    , p_bolForcedFlg
                                    );
                }
                catch( Exception e ){ throw e; }

                // 正常終了を出力
                PLogOutput.OutputLog( "「歴代記録（対抗戦）」" + "\t" + "エラー無" );
            }
            catch( Exception err )
            {
                PLogOutput.ErrorLog( "「歴代記録（対抗戦）」" + "\t" + "エラー有", err );
                // Rethrown after logging so the caller still learns of the failure.
                throw err;
            }
            finally
            {
                // Runs on success and failure alike, so the end entry and the progress step of 2
                // are always reported.
                PLogOutput.OutputLog("「歴代記録（対抗戦）」" + "\t" + "出力終了");

                // プログレスバーの更新
                p_pgbOutputTask ( 2 );
            }
        }
        // **********************************************************************

    }
}
