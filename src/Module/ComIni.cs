/*
 * Reads and writes Windows INI files through the kernel32 profile-string functions. GetIniValue
 * copies a value into a fixed 256-character buffer and returns it as a string, with "" for any
 * section, key or file that is missing; SetIniValue passes its arguments straight to
 * WritePrivateProfileString. Other modules use these calls for every setting they read.
 */
using System;
using System.Text;

using System.Runtime.InteropServices;

namespace DRANERIO.DRANERIO.Module
{
    /// <summary>
    /// ini共通処理
    /// </summary>
    class ComIni
    {
        /// <summary>
        /// INIファイルからデータを取得する処理
        /// </summary>
        /// <param name="p_strIniFilePath">iniファイルのパス</param>
        /// <param name="p_strSection">セクション名</param>
        /// <param name="p_strKey">キー名</param>
        /// <returns>取得した値</returns>
        public static string GetIniValue(string p_strIniFilePath, string p_strSection, string p_strKey)
        {
            try
            {
                // 最大容量
                int maxsize = 256;
                // バッファ文字数
                System.Text.StringBuilder retVal = new System.Text.StringBuilder(maxsize);
                // 取得する関数
                GetPrivateProfileString(p_strSection,
                                        p_strKey,
                                        string.Empty,
                                        retVal,
                                        retVal.Capacity,
                                        p_strIniFilePath);
                // 値を返す
                return retVal.ToString();
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// INIファイルにデータを書き込み処理
        /// </summary>
        /// <param name="p_strIniFilePath">iniファイルのパス</param>
        /// <param name="p_strSection">セクション名</param>
        /// <param name="p_strKey">キー名</param>
        /// <param name="p_strValue">保存する値</param>
        public static void SetIniValue(string p_strIniFilePath, string p_strSection, string p_strKey, string p_strValue)
        {
            try
            {
                // The API's success result is ignored, so a failed write, for example to a
                // read-only file, is not reported. Passing null as the value makes the API delete
                // the key.
                WritePrivateProfileString(p_strSection,
                                          p_strKey,
                                          p_strValue,
                                          p_strIniFilePath);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 入力文字取得メソッド
        /// </summary>
        /// <param name="p_strApplicationName">セクション名</param>
        /// <param name="p_strKeyName">キー名</param>
        /// <param name="p_strDefault">デフォルト値</param>
        /// <param name="p_sblReturnedstring">取得文字格納バッファ</param>
        /// <param name="p_intSize">入力文字バッファサイズ</param>
        /// <param name="p_strFileName">iniファイルのパス</param>
        /// <returns>この関数によってコピーされた文字列の文字数</returns>
        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileString(
            string p_strApplicationName,
            string p_strKeyName,
            string p_strDefault,
            System.Text.StringBuilder p_sblReturnedstring,
            int p_intSize,
            string p_strFileName);

        /// <summary>
        /// 書込メソッド
        /// </summary>
        /// <param name="p_strLpApplicationName">セクション名</param>
        /// <param name="p_strLpKeyName">キー名</param>
        /// <param name="p_strSettingValue">書込設定値</param>
        /// <param name="p_strFileName">iniファイルのパス</param>
        /// <returns>成功時は0以外、失敗時は0</returns>
        [DllImport("kernel32.dll")]
        private static extern int WritePrivateProfileString(
            string p_strLpApplicationName,
            string p_strLpKeyName,
            string p_strSettingValue,
            string p_strFileName);
    }
}
