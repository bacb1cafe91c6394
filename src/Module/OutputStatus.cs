/*
 * Holds three independent on/off flags in one instance: whether a full output is requested,
 * whether an automatic output run is executing, and whether automatic HTML output has been
 * started. Each flag has a getter and setters that assign one of the named constants; nothing
 * links or checks the flags against one another, so callers must set and clear each flag
 * themselves. A new instance starts with all three off.
 */
namespace DRANERIO.DRANERIO.Module
{
    /// <summary>
    /// The constants are plain true and false under descriptive names; the setters store only these
    /// values.
    /// </summary>
    public class OutputStatus
    {
        /// <summary>
        /// 全出力フラグOFF
        /// </summary>
        public static readonly bool CNST_EXE_ALL_OUTPUT_FLG_FALSE = false;
        /// <summary>
        /// 全出力フラグON
        /// </summary>
        public static readonly bool CNST_EXE_ALL_OUTPUT_FLG_TRUE = true;

        /// <summary>
        /// 自動出力実行中フラグOFF
        /// </summary>
        public static readonly bool CNST_EXE_FLG_NOT_ACTIVE = false;
        /// <summary>
        /// 自動出力実行中フラグON
        /// </summary>
        public static readonly bool CNST_EXE_FLG_ACTIVE = true;


        /// <summary>
        /// HTML自動出力作動中状態フラグ：停止
        /// </summary>
        public static readonly bool CNST_OUTPUT_STATE_FALSE = false;
        /// <summary>
        /// HTML自動出力作動中状態フラグ：開始
        /// </summary>
        public static readonly bool CNST_OUTPUT_STATE_TRUE = true;


        /// <summary>
        /// True means the next output covers everything instead of the usual output; the flag stays
        /// set until SetPExeAllOutputFlgFalse is called.
        /// </summary>
        private bool PExeAllOutputFlg = CNST_EXE_ALL_OUTPUT_FLG_FALSE;
        /// <summary>
        /// Running state of the automatic output, separate from POutputState below, so automatic
        /// output can be started while no run is executing at that moment.
        /// </summary>
        private bool PExeFlg = CNST_EXE_FLG_NOT_ACTIVE;
        /// <summary>
        /// Started or stopped state of automatic HTML output. The setters only assign this field;
        /// stopping does not change PExeFlg.
        /// </summary>
        private bool POutputState = CNST_OUTPUT_STATE_FALSE;   //HTML自動出力実行状態

        /// <summary>
        /// 全出力フラグ
        /// </summary>
        /// <returns>True:全出力/False:通常出力</returns>
        public bool GetPExeAllOutputFlg()
        {
            return PExeAllOutputFlg;
        }

        /// <summary>
        /// 全出力フラグFalse格納
        /// </summary>
        public void SetPExeAllOutputFlgFalse()
        {
            PExeAllOutputFlg = CNST_EXE_ALL_OUTPUT_FLG_FALSE;
        }

        /// <summary>
        /// 全出力フラグTrue格納
        /// </summary>
        public void SetPExeAllOutputFlgTrue()
        {
            PExeAllOutputFlg = CNST_EXE_ALL_OUTPUT_FLG_TRUE;
        }


        /// <summary>
        /// 自動出力実行中フラグ
        /// </summary>
        /// <returns>True:稼働中/False:停止中</returns>
        public bool GetPExeFlg()
        {
            return PExeFlg;
        }

        /// <summary>
        /// 自動出力実行中フラグに「停止中」を格納
        /// </summary>
        public void SetPExeFlgNotActive()
        {
            PExeFlg = CNST_EXE_FLG_NOT_ACTIVE;
        }

        /// <summary>
        /// 自動出力実行中フラグに「稼働中」を格納
        /// </summary>
        public void SetPExeFlgActive()
        {
            PExeFlg = CNST_EXE_FLG_ACTIVE;
        }

        
        /// <summary>
        /// HTML自動出力作動中状態フラグ
        /// </summary>
        /// <returns>True:開始/False:停止</returns>
        public bool GetPOutputState()
        {
            return POutputState;
        }

        /// <summary>
        /// HTML自動出力作動中状態フラグ：開始
        /// </summary>
        public void SetPOutputStateStart()
        {
            POutputState = CNST_OUTPUT_STATE_TRUE;
        }

        /// <summary>
        /// HTML自動出力作動中状態フラグ：停止
        /// </summary>
        public void SetPOutputStateStop()
        {
            POutputState = CNST_OUTPUT_STATE_FALSE;
        }
    }
}
