/*
 * Lets the user edit the monitoring interval and the HTML output and copy folders, reading them
 * from the option ini file on Load and writing them back on Save. SetInitialize must be called
 * with the logger before the form loads, because both the load and save error paths log through
 * it. Save checks its input first and stops with a warning at the first failed check, leaving the
 * form open. Only a fully valid entry is written, logged and followed by closing the form.
 */
using System;
using System.Windows.Forms;

using DRANERIO.DRANERIO.Module;

namespace DRANERIO.DRANERIO
{
    /// <summary>
    /// 設定画面
    /// </summary>
    public partial class TOLSMH003 : Form
    {
        #region 定数
        /// <summary>
        /// 監視間隔の最小値(秒)
        /// </summary>
        private const int CNST_INTERVAL_MIN = 3;

        /// <summary>
        /// 監視間隔の最大値(秒)
        /// </summary>
        private const int CNST_INTERVAL_MAX = 600;
        #endregion

        #region メンバ変数
        private Module.Logger PLogOutput;
        #endregion

        #region 画面
        /// <summary>
        /// TOLSMH003コンストラクタ
        /// </summary>
        public TOLSMH003()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 画面初期処理
        /// </summary>
        /// <param name="p_LogOutput">ログ出力クラス</param>
        public void SetInitialize(ref Logger p_LogOutput)
        {
            PLogOutput = p_LogOutput;
        }

        /// <summary>
        /// ロードイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TOLSMH003_Load(object sender, EventArgs e)
        {
            // A read failure is logged and reported, and the form still opens with whichever
            // fields were filled before the exception.
            try
            {
                // 現在の設定値を表示する
                txtInterval.Text = ComIni.GetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Output", "Interval");
                txtHtmlOutputPath.Text = ComIni.GetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Html", "HtmlOutputPath");
                txtHtmlCopyPath.Text = ComIni.GetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Html", "HtmlCopyPath");
            }
            catch (Exception ex)
            {
                PLogOutput.ErrorLog(ComMessage.CNST_MSG_E0010, ex);
                ComFunc.ErrorMessage(ComMessage.CNST_MSG_E0010);
            }
        }

        /// <summary>
        /// btnSaveイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Trimming first means input like " 10 " is accepted as 10, and surrounding spaces
                // never reach the ini file.
                string strInterval = txtInterval.Text.Trim();
                string strHtmlOutputPath = txtHtmlOutputPath.Text.Trim();
                string strHtmlCopyPath = txtHtmlCopyPath.Text.Trim();
                int intInterval;

                // 監視間隔の入力チェック
                if (String.IsNullOrEmpty(strInterval))
                {
                    ComFunc.ExclamationMessage(ComMessage.CNST_MSG_E0011);
                    return;
                }
                // TryParse rejects non-numbers such as "abc". The range then keeps 3 through 600,
                // so "2" and "601" fail while "3" and "600" pass.
                if (!int.TryParse(strInterval, out intInterval) || intInterval < CNST_INTERVAL_MIN || intInterval > CNST_INTERVAL_MAX)
                {
                    ComFunc.ExclamationMessage(ComMessage.CNST_MSG_E0012);
                    return;
                }

                // 出力先とコピー先の同一チェック(末尾の区切り文字と大文字小文字は区別しない)
                if (!String.IsNullOrEmpty(strHtmlOutputPath) &&
                    String.Equals(strHtmlOutputPath.TrimEnd('\\', '/'), strHtmlCopyPath.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase))
                {
                    // An empty output path skips this check, so two empty paths pass. Otherwise
                    // "C:\Html\" and "c:\html" count as the same folder and are refused.
                    ComFunc.ExclamationMessage(ComMessage.CNST_MSG_E0019);
                    return;
                }

                // ini設定ファイルに保存する
                ComIni.SetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Output", "Interval", intInterval.ToString());
                // The interval above is stored as the parsed number, so "007" is saved as "7". The
                // paths are saved as trimmed text, empty values included.
                ComIni.SetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Html", "HtmlOutputPath", strHtmlOutputPath);
                ComIni.SetIniValue(ComDef.CNST_OPTION_SETTING_PATH, "Html", "HtmlCopyPath", strHtmlCopyPath);

                // ログ出力
                PLogOutput.OperationLog("「設定」\t設定情報を保存しました。監視間隔：" + intInterval + "秒、出力先：" + strHtmlOutputPath + "、コピー先：" + strHtmlCopyPath);

                // 完了メッセージ
                ComFunc.InformationMessage(ComMessage.CNST_MSG_I0002_TITLE, ComMessage.CNST_MSG_I0002);
                // Close runs only after all three writes and the message, so any exception above
                // skips it and leaves the form open with the E0013 error.
                this.Close();
            }
            catch (Exception ex)
            {
                PLogOutput.ErrorLog(ComMessage.CNST_MSG_E0013, ex);
                ComFunc.ErrorMessage(ComMessage.CNST_MSG_E0013);
            }
        }

        /// <summary>
        /// btnCancelイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // This is also the form's CancelButton, so Esc closes the form without saving.
            this.Close();
        }
        #endregion
    }
}
