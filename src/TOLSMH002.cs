using System;
using System.Windows.Forms;

using DRANERIO.DRANERIO.Module;

namespace DRANERIO.DRANERIO
{
    /// <summary>
    /// バージョン情報画面
    /// </summary>
    public partial class TOLSMH002 : Form
    {
        #region メンバ変数
        private Module.Logger PLogOutput;
        #endregion

        #region 画面
        /// <summary>
        /// TOLSMH002コンストラクタ
        /// </summary>
        public TOLSMH002()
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

            // アプリケーション名、バージョン、著作権表記を表示する
            lblApplicationName.Text = ComVersion.CNST_APPLICATION_NAME;
            // The label reads "Version " followed by the constant, with the prefix added here
            // rather than taken from ComVersion.
            lblVersion.Text = "Version " + ComVersion.CNST_VERSION;
            lblCopyright.Text = ComVersion.CNST_COPYRIGHT;
        }

        /// <summary>
        /// btnOKイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOK_Click(object sender, EventArgs e)
        {
            // OK is also the form's AcceptButton, so pressing Enter closes the dialog through this
            // handler too.
            this.Close();
        }
        #endregion
    }
}
