/*
 * Copies the code tables in SYVORIA's FixedConfiguration.xml into TBL_WEB_USE_ID and
 * TBL_WEB_USE_MSG. SettingsDB reads both source paths from SYVORIA_HTML_SETTING.ini, checks that
 * the files exist, then runs GetXmlData once for each of the 22 tag names in order. GetXmlData
 * writes one ID row per tag and one MSG row per Value element, taking venue names from
 * KYOUGIKAI.ini for EventPlaces. Each row is written by an update-then-insert in its own
 * connection and transaction, so rows written before a failure stay committed.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;

using System.Xml;

namespace DRANERIO.DRANERIO.Module
{
    /// <summary>
    /// The two path fields are filled by SettingsDB, so GetXmlData only works after that method has
    /// set them.
    /// </summary>
    public class SettingTblWebUse
    {
        /// <summary>
        /// SyvoRiaの配置場所を設定より取得
        /// </summary>
        private string PStrFixedConfigurationXml = "";
        /// <summary>
        /// Syvoria開催大会の場所(Ini)を設定より取得
        /// </summary>
        /// <remarks>会場名称登録に使用</remarks>
        private string PStrKyougikaiIni = "";

        /// <summary>
        /// XMLのデータ取得タイトル列
        /// </summary>
        private readonly string[] PStrAryXmlDataTitle = { 
              "CompetitionState",
              "Sexes",
              "LapKinds",
              "RecordingUnits",
              "EventCategories",
              "AthleticEvents",
              "GroupingState",
              "EventState",
              "RollCallState",
              "LapState",
              "RoundCode",
              "MeasurementDivision",
              "ClassificationComment",
              "AdvancingType",
              "AttemptResult",
              "Attendance",
              "EventPlaces",
              "FunctionUseCode",
              "SyukeiHouhou",
              "JyuniSelect",
              "TokutenFLG",
              "SyukeiFLG"
        };

        /// <summary>
        /// データ取得処理
        /// </summary>
        public void SettingsDB()
        {
            try
            {
                // 連携元のデータを取得する
                PStrFixedConfigurationXml = ComIni.GetIniValue( ComDef.CNST_SYVORIA_HTML_SETTING_PATH,
                                                                "TblWebUse",
                                                                "FixedConfigurationXml" );
                // An empty or missing ini value reads as "", which File.Exists rejects, so an
                // unset path is reported as a missing file.
                PStrKyougikaiIni = ComIni.GetIniValue(  ComDef.CNST_SYVORIA_HTML_SETTING_PATH,
                                                        "TblWebUse",
                                                        "KyougikaiIni");
                // 連携元のファイルがない場合
                if (!File.Exists(PStrFixedConfigurationXml) 
                    || !File.Exists(PStrKyougikaiIni))
                {
                    // Thrown before any database write, so a missing source file leaves both
                    // tables unchanged.
                    throw new Exception(ComMessage.CNST_MSG_E0021);
                }

                for ( int intCnt = 0 ; PStrAryXmlDataTitle.Length > intCnt ; intCnt++ ) {
                    // The array position becomes the tag's ID as index plus 1, so reordering or
                    // inserting names in PStrAryXmlDataTitle changes the TAGID every tag is stored
                    // under.
                    GetXmlData(intCnt);
                }
                    
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// XMLからデータ取得をして処理を行う
        /// </summary>
        private void GetXmlData(int p_intShori)
        {
            try
            {
                // タイトル取得
                string _strTitle = "";
                _strTitle = PStrAryXmlDataTitle[p_intShori];

                // The XML file is loaded again for each tag name, 22 times per SettingsDB call.
                XmlDocument _xdXml = new XmlDocument();
                // With no resolver, external resources such as DTDs are not fetched while loading.
                _xdXml.XmlResolver = null;
                _xdXml.Load(PStrFixedConfigurationXml);

                // ルート要素
                XmlElement _xeRoot = _xdXml.DocumentElement;

                // ノードリスト
                XmlNodeList _xnlNodeList = null;

                // エレメント
                XmlElement _xeChild = null;

                // ノードリスト
                XmlNodeList _xnlValueList = null;

                // エレメント
                XmlElement _xeValueChild = null;
                
                // 要素のリストを取得
                _xnlNodeList = _xeRoot.GetElementsByTagName(_strTitle);
                // A tag name absent from the XML writes nothing, not even its TBL_WEB_USE_ID row.
                if (_xnlNodeList != null && _xnlNodeList.Count > 0)
                {
                    // Only the first element with this name counts; GetElementsByTagName searches
                    // all descendants, so a nested element of the same name earlier in the file
                    // would be chosen.
                    _xeChild = (XmlElement)_xnlNodeList.Item(0);
                    // Value elements are collected at any depth below the tag element.
                    _xnlValueList = _xeChild.GetElementsByTagName("Value");

                    // Value要素がある場合
                    if (_xnlValueList != null && _xnlValueList.Count > 0)
                    {
                        for (int intCnt = 0; _xnlValueList.Count > intCnt; intCnt++)
                        {   // Value配下の要素を取得
                            _xeValueChild = (XmlElement)_xnlValueList.Item(intCnt);

                            // Titleの共通取得
                            string _strSetTitle = _xeValueChild.GetAttribute("Title");

                            // 初回登録時のみ、TBL_WEB_USE_IDにデータ登録を行う
                            if (intCnt == 0)
                            {
                                // The tag's own attributes are written on the first Value, so a
                                // tag with no Value children gets no ID row.
                                string strGetTitle = _xeChild.GetAttribute("Title");
                                string strGetDefinitionType = _xeChild.GetAttribute("DefinitionType");

                                SetSyvoriaWebId(p_intShori+1, _strTitle, strGetTitle, strGetDefinitionType);

                            }

                            // 会場名称はKYOUGIKAI.iniから取り出す
                            string _strOutput = null;
                            // Index 16 is EventPlaces in the title array; only that tag takes
                            // names from KYOUGIKAI.ini, under the EventPlace section keyed by the
                            // Value's Id.
                            if (p_intShori == 16) {
                                string _strData
                                     = ComIni.GetIniValue( PStrKyougikaiIni,
                                                           "EventPlace",
                                                           _xeValueChild.GetAttribute("Id")  );

                                if (_strData != null && !_strData.Equals("")) {
                                    // KYOUGIKAI.ini取得データ「会場名,会場名略称」
                                    // 会場名称が取れた場合「,」区切りで取り扱う
                                    string[] _strSetData = _strData.Split(',');
                                    // Code takes the first comma part as the display text and the
                                    // second as the title: "X,Y" gives OUTPUTDISP "X" and TITLE
                                    // "Y", and any third part is ignored. A value without a comma
                                    // leaves the XML Title and a null display.
                                    if (_strSetData.Length > 1)
                                    {
                                        // 会場名略称
                                        _strOutput   = _strSetData[0];
                                        // 会場名称存在する場合はTitleを上書きする
                                        _strSetTitle = _strSetData[1];
                                    }
                                }
                            }

                                // TBL_WEB_USE_MSGデータ登録
                                SetSyvoriaWebMsg( p_intShori+1,
                                                  _xeValueChild.GetAttribute("Id"),
                                                  int.Parse(_xeValueChild.GetAttribute("Code")),
                                                  _strSetTitle,
                                                  _strOutput                                          );
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// TBL_WEB_USE_ID登録処理
        /// </summary>
        private void SetSyvoriaWebId(
                        int p_intTagId, 
                        string p_strTagName, 
                        string p_strTitle, 
                        string p_strDefinitionType
                    )
        {
            // Runs an update keyed on TAGID and inserts only when no row matched, so running it
            // again refreshes the name, title and type rather than duplicating the row.
            try
            {
                // SQLコマンド作成
                using (SqlCommand _cmCommand = new SqlCommand())
                {
                    // DB接続、SQL接続生成
                    using (SqlConnection sqlConnect = new SqlConnection())
                    {
                        // DB接続設定
                        sqlConnect.ConnectionString = ComFunc.GetConnectionString();

                        // DB接続開始
                        sqlConnect.Open();

                        // トランザクション開始
                        using (SqlTransaction stTransaction = sqlConnect.BeginTransaction(IsolationLevel.ReadCommitted))
                        {
                            try
                            {
                                /* TBL_WEB_USE_ID */
                                string _strTableName = "TBL_WEB_USE_ID";

                                // INSERT文生成
                                string _strIns
                                    = "INSERT INTO " + _strTableName + "(TAGID,TAGNAME,TITLE,DEFINITIONTYPE) VALUES("
                                                     + "@TAGID,"
                                                     + "@TAGNAME,"
                                                     + "@TITLE,"
                                                     + "@DEFINITIONTYPE);";
                                // UPDATE文生成
                                string _strUpd
                                     = " UPDATE " + _strTableName + " SET "
                                                  + " TAGNAME=@TAGNAME "
                                                  + " ,TITLE=@TITLE "
                                                  + " ,DEFINITIONTYPE=@DEFINITIONTYPE "
                                                  + " WHERE "
                                                  + " TAGID=@TAGID";

                                _cmCommand.Parameters.AddWithValue("@TAGID", p_intTagId);
                                // Null strings are stored as "" rather than NULL.
                                _cmCommand.Parameters.AddWithValue("@TAGNAME", p_strTagName ?? "");
                                _cmCommand.Parameters.AddWithValue("@TITLE", p_strTitle ?? "");
                                _cmCommand.Parameters.AddWithValue("@DEFINITIONTYPE", p_strDefinitionType ?? "");

                                _cmCommand.CommandText = _strUpd;
                                _cmCommand.Connection = sqlConnect;
                                _cmCommand.Transaction = stTransaction;
                                // The update and the insert share one parameter set, so a second
                                // command is not needed for the insert.
                                int _intRecordset = _cmCommand.ExecuteNonQuery();

                                if (_intRecordset == 0)
                                {
                                    _cmCommand.CommandText = _strIns;
                                    _intRecordset = _cmCommand.ExecuteNonQuery();
                                }

                                stTransaction.Commit();
                            }
                            // 失敗したらロールバックを実行
                            catch (Exception ex)
                            {   // 処理失敗したらロールバック
                                // Rolls back this single row only; earlier rows were committed in
                                // their own transactions.
                                stTransaction.Rollback();
                                throw ex;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// TBL_WEB_USE_MSG登録処理
        /// </summary>
        private void SetSyvoriaWebMsg(
                        int p_intTagId,
                        string p_strXmlId,
                        int p_intXmlCode, 
                        string p_strTitle, 
                        string p_strOutput
                    )
        {
            try
            {
                // A null display text is sent as DBNull, storing NULL, while a supplied string,
                // including "", is stored as given.
                object _objOutput = null;
                if (p_strOutput == null) {
                    _objOutput = DBNull.Value;
                }
                else {
                    _objOutput = p_strOutput;
                }

                // SQLコマンド作成
                using (SqlCommand _cmCommand = new SqlCommand())
                {
                    // DB接続、SQL接続生成
                    using (SqlConnection sqlConnect = new SqlConnection())
                    {
                        // DB接続設定
                        sqlConnect.ConnectionString = ComFunc.GetConnectionString();

                        // DB接続開始
                        sqlConnect.Open();

                        // トランザクション開始
                        using (SqlTransaction stTransaction = sqlConnect.BeginTransaction(IsolationLevel.ReadCommitted))
                        {
                            try
                            {
                                /* TBL_WEB_USE_MSG */
                                string _strTableName = "TBL_WEB_USE_MSG";

                                string _strIns
                                    = "INSERT INTO " + _strTableName + "(TAGID,XMLID,XMLCODE,TITLE,OUTPUTDISP) VALUES("
                                                     + "@TAGID,"
                                                     + "@XMLID,"
                                                     + "@XMLCODE,"
                                                     + "@TITLE,"
                                                     + "@OUTPUTDISP);";

                                // Rows match on TAGID, XMLID and XMLCODE together, so a Value
                                // whose Id or Code changes gets a new row, and rows for values no
                                // longer in the XML are never removed.
                                string _strUpd
                                     = " UPDATE " + _strTableName + " SET "
                                                  + " TITLE=@TITLE, OUTPUTDISP=@OUTPUTDISP "
                                                  + " WHERE "
                                                  + " TAGID=@TAGID"
                                                  + " AND "
                                                  + " XMLID=@XMLID"
                                                  + " AND "
                                                  + " XMLCODE=@XMLCODE";

                                _cmCommand.Parameters.AddWithValue("@TAGID", p_intTagId);
                                _cmCommand.Parameters.AddWithValue("@XMLID", p_strXmlId ?? "");
                                _cmCommand.Parameters.AddWithValue("@XMLCODE", p_intXmlCode);
                                _cmCommand.Parameters.AddWithValue("@TITLE", p_strTitle ?? "");
                                _cmCommand.Parameters.AddWithValue("@OUTPUTDISP", _objOutput);

                                _cmCommand.CommandText  = _strUpd;
                                _cmCommand.Connection   = sqlConnect;
                                _cmCommand.Transaction  = stTransaction;
                                int _intRecordset       = _cmCommand.ExecuteNonQuery();

                                if (_intRecordset == 0)
                                {
                                    _cmCommand.CommandText = _strIns;
                                    // The insert runs only when the update matched nothing,
                                    // reusing the same parameters and transaction.
                                    _intRecordset = _cmCommand.ExecuteNonQuery();
                                }

                                stTransaction.Commit();
                            }
                            // 失敗したらロールバックを実行
                            catch (Exception ex)
                            {   // 処理失敗したらロールバック
                                // Undoes this row's write and passes the error up, which ends the
                                // remaining work of SettingsDB.
                                stTransaction.Rollback();
                                throw ex;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
