/*
 * Holds one tournament's number, name and period, plus five hashtables of tournament data. Other
 * code fills and reads the hashtables through getter/setter pairs. GetTaikai sets the three
 * strings from the first row of the TaikaiList stored procedure whose TAIKAIFLG is 1, and until it
 * succeeds they stay empty. The hashtables are passed by reference, so a caller's edits to a
 * returned table show up here, and each setter stores the caller's instance instead of a copy.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

namespace DRANERIO.DRANERIO.Module
{
    /// <summary>
    /// 各大会情報を退避するクラス
    /// </summary>
    public class TaikaiInfo
    {
        #region フィールド
        /// <summary>
        /// Empty until GetTaikai finds a flagged row; then it holds TAIKAINO as decimal text, so
        /// the int 12 becomes "12".
        /// </summary>
        private string PTaikaino = "";
        private string PTaikaimei = "";
        private string PKikan = "";
        /// <summary>
        /// Each table starts out empty rather than null, so a getter called before its setter
        /// returns a table that can be used.
        /// </summary>
        private Hashtable PHtbTimeTable = new Hashtable();
        private Hashtable PHtbTimerace = new Hashtable();
        private Hashtable PHtbKonsei = new Hashtable();
        private Hashtable PHtbTaikou = new Hashtable();
        private Hashtable PHtbRoundKumiwake = new Hashtable();
        #endregion

        #region Publicメソッド
        /// <summary>
        /// 大会No取得
        /// </summary>
        /// <returns>大会No</returns>
        public String GetPTaikaino()
        {
            return this.PTaikaino;
        }

        /// <summary>
        /// 大会名取得
        /// </summary>
        /// <returns>大会名</returns>
        public String GetPTaikaimei()
        {
            return this.PTaikaimei;
        }

        /// <summary>
        /// 大会期間取得
        /// </summary>
        /// <returns>大会期間</returns>
        public String GetPKikan()
        {
            return this.PKikan;
        }

        /// <summary>
        /// タイムテーブル情報取得
        /// </summary>
        /// <returns>タイムテーブル情報</returns>
        public Hashtable GetHtbTimeTable()
        {
            return this.PHtbTimeTable;
        }

        /// <summary>
        /// タイムテーブル情報登録
        /// </summary>
        /// <param name="p_PHtbTimeTable">タイムテーブル情報</param>
        public void SetHtbTimeTable(Hashtable p_PHtbTimeTable)
        {
            // Only the reference is replaced, so passing null makes later GetHtbTimeTable calls
            // return null.
            this.PHtbTimeTable = p_PHtbTimeTable;
        }

        /// <summary>
        /// タイムレース情報取得
        /// </summary>
        /// <returns>タイムレース情報</returns>
        public Hashtable GetHtbTimerace()
        {
            return this.PHtbTimerace;
        }

        /// <summary>
        /// タイムレース情報登録
        /// </summary>
        /// <param name="p_PHtbTimerace">タイムレース情報</param>
        public void SetHtbTimerace(Hashtable p_PHtbTimerace)
        {
            this.PHtbTimerace = p_PHtbTimerace;
        }
        /// <summary>
        /// 混成集計情報取得
        /// </summary>
        /// <returns>混成集計情報</returns>
        public Hashtable GetHtbKonsei()
        {
            return this.PHtbKonsei;
        }

        /// <summary>
        /// 混成集計情報登録
        /// </summary>
        /// <param name="p_PHtbKonsei">混成集計情報</param>
        public void SetHtbKonsei(Hashtable p_PHtbKonsei)
        {
            this.PHtbKonsei = p_PHtbKonsei;
        }
        /// <summary>
        /// 対抗戦配置情報取得
        /// </summary>
        /// <returns>対抗戦配置情報</returns>
        public Hashtable GetHtbTaikou()
        {
            return this.PHtbTaikou;
        }

        /// <summary>
        /// 対抗戦配置情報登録
        /// </summary>
        /// <param name="p_PHtbTaikou">対抗戦配置情報</param>
        public void SetHtbTaikou(Hashtable p_PHtbTaikou)
        {
            this.PHtbTaikou = p_PHtbTaikou;
        }
           /// <summary>
        /// ラウンド組合せ配置情報取得
        /// </summary>
        /// <returns>ラウンド組合せ配置情報</returns>
        public Hashtable GetHtbRoundKumiwake()
        {
            return this.PHtbRoundKumiwake;
        }

        /// <summary>
        /// ラウンド組合せ配置情報登録
        /// </summary>
        /// <param name="p_PHtbRoundKumiwake">ラウンド組合せ配置情報</param>
        public void SetHtbRoundKumiwake(Hashtable p_PHtbRoundKumiwake)
        {
           this.PHtbRoundKumiwake = p_PHtbRoundKumiwake;
        }

        /// <summary>
        /// 大会取得
        /// </summary>
        /// <returns>True:取得成功　False:取得失敗</returns>
        public bool GetTaikai()
        {
           
            try
            {
                // Stays false when the procedure returns no rows or no row has TAIKAIFLG equal to
                // 1, and then the three string fields keep their earlier values.
                bool _bolReturn = false;

                // DB接続
                using (SqlConnection sqlCon = new SqlConnection(ComFunc.GetConnectionString()))
                {
                    sqlCon.Open();

                    { // SQL実行
                        SqlCommand cmd = sqlCon.CreateCommand();
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.CommandText = "TaikaiList";

                        using (SqlDataReader dr = cmd.ExecuteReader())
                        {
                            if (dr.HasRows)
                            {
                                while (dr.Read())
                                {
                                    // The DBNull check must come first, because casting
                                    // DBNull.Value to int? throws; the cast then unboxes, so the
                                    // column must hold an int.
                                    if (dr["TAIKAIFLG"] != DBNull.Value && (int?)dr["TAIKAIFLG"] == 1)
                                    {
                                        // The unboxing cast to int requires TAIKAINO to be an int
                                        // column in the matching row.
                                        PTaikaino = ((int)dr["TAIKAINO"]).ToString();
                                        // Casting DBNull.Value to string throws
                                        // InvalidCastException, so TAIKAIMEI and KIKAN must be
                                        // non-null in the matching row.
                                        PTaikaimei = (string)dr["TAIKAIMEI"];
                                        PKikan = (string)dr["KIKAN"];
                                        // Set only after all three fields are assigned, so true
                                        // means every field holds values from one row.
                                        _bolReturn = true;
                                        // The loop stops at the first flagged row, so when several
                                        // rows have TAIKAIFLG 1, the row order from TaikaiList
                                        // decides which tournament is kept.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                return _bolReturn;
            }
            catch (Exception e)
            {
                // Connection, query and cast failures go up to the caller instead of returning
                // false, so false only means that no flagged row was found.
                throw e;
            }
        }
        #endregion
    }
}
