/*
 * Loads the comment list through the CommentList stored procedure into an in-memory table keyed by
 * each row's COMMENTRYAKU value. GetComment clears the held table and then refills it, and
 * GetHtbComment hands out that same table; SetHtbComment swaps in another one.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

namespace DRANERIO.DRANERIO.Module
{
    /// <summary>
    /// Each entry in the table is itself a Hashtable with the keys CommentRyaku, CommentMei and
    /// CommentSetsumei.
    /// </summary>
    public class CommentInfo
    {
        private Hashtable PHtbComment = new Hashtable();

        /// <summary>
        /// コメント名称取得メソッド
        /// </summary>
        /// <returns>コメント名称</returns>
        public Hashtable GetHtbComment()
        {
            // Returns the held instance itself, so a later GetComment clears and refills what an
            // earlier caller received.
            return PHtbComment;
        }

        /// <summary>
        /// コメント名称格納メソッド
        /// </summary>
        /// <param name="p_PHtbComment">コメント名称</param>
        public void SetHtbComment(Hashtable p_PHtbComment)
        {
            PHtbComment = p_PHtbComment;
        }

        /// <summary>
        /// 格納コメント情報取得メソッド
        /// </summary>
        /// <returns>該当の有無</returns>
        public bool GetComment()
        {
            try {
                bool _bolReturn = false;
                // Clears whichever table is currently held, including one supplied through
                // SetHtbComment, so only rows from this call remain.
                PHtbComment.Clear();

                // DB接続、SQL接続生成
                using (SqlConnection sqlConnect = new SqlConnection(ComFunc.GetConnectionString()))
                {
                    // データベース接続
                    sqlConnect.Open();

                    // SQLコマンド作成
                    SqlCommand sqlCommand = sqlConnect.CreateCommand();
                    // 使用するプロシージャは指定
                    sqlCommand.CommandType = CommandType.StoredProcedure;
                    // 使用するプロシージャ名を指定
                    sqlCommand.CommandText = "CommentList";

                    // プロシージャ実行
                    using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
                    {
                        // With no rows the method returns false and leaves the table empty.
                        if (sqlDataReader.HasRows)
                        {
                            while (sqlDataReader.Read())
                            {
                                Hashtable htbComment = new Hashtable();
                                // A direct string cast, so a NULL COMMENTRYAKU or COMMENTMEI makes
                                // the cast throw and ends the whole load.
                                htbComment.Add("CommentRyaku"   , (string)sqlDataReader["COMMENTRYAKU"]);
                                htbComment.Add("CommentMei"     , (string)sqlDataReader["COMMENTMEI"]);
                                // Joined as abbreviation, colon, name: "X" and "Y" give "X:Y".
                                htbComment.Add("CommentSetsumei", (string)sqlDataReader["COMMENTRYAKU"]
                                                               + ":"
                                                               + (string)sqlDataReader["COMMENTMEI"]);

                                // On duplicate abbreviations the first row read is kept and later
                                // ones are skipped.
                                if (!PHtbComment.ContainsKey(sqlDataReader["COMMENTRYAKU"].ToString())) {
                                    PHtbComment.Add(sqlDataReader["COMMENTRYAKU"].ToString() , htbComment);
                                }
                            }
                            // True whenever any row came back, even if duplicates were skipped.
                            _bolReturn = true;
                        }
                    }
                }
                return _bolReturn;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
