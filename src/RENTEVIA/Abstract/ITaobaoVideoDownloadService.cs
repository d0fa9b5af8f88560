/*
 * Splits a download into separate calls: navigate, set the save directory and file name, then
 * start or cancel. It also opens the saved path, returns the live service, and maps an address
 * string through AnalyseAddressAsTkl.
 */
using System.Windows;

namespace RENTEVIA.Abstract
{
    public interface ITaobaoVideoDownloadService
    {
        void NavigateUrl(string url);
        void SetSavedFilePath(string dir);
        void SetSavedFileName(string name);
        void OpenSavedFilePath();
        void DownloadStart();
        void DownloadCancel();


        ITaobaoLiveService GetLiveManager();

        /// <summary>
        /// 淘口令转真实路径
        /// </summary>
        /// <param name="Address"></param>
        /// <returns></returns>
        string AnalyseAddressAsTkl (string Address);
    }
}
