/*
 * Downloads one file over FTP into Tools.resFileName, reports progress through a static event and
 * returns a status string. Cancellation works through flags shared with Tools: GetFile reads
 * Tools._cancelDownload after each chunk, sets Tools._cancelComplete once the partial file is
 * deleted, and always clears Tools._dloadInProcess on exit, which is what CancelDownload waits on.
 */
using System;
using System.IO;
using System.Net;



namespace Updater
{
    public class FTP
    {
        /// <summary>
        /// Raised on the thread that runs GetFile, once for each chunk written unless that chunk
        /// triggered a cancel.
        /// </summary>
        public static event DownloadFileProgressHandler DownloadProgress;

        private static void OnDownloadProgress(DownloadFileProgressEventArgs e)
        {
            if (DownloadProgress != null)
                DownloadProgress(e);
        }

        /// <summary>
        /// Returns the name of the response status code on success, "User cancelled" after a
        /// cancel, or "Error: " plus the message and stack trace; exceptions are turned into that
        /// string rather than rethrown.
        /// </summary>
        public static string GetFile(string szUri,
                     string szCredentials,
                     string szProxy,
                     string szProxyCredentials)
        {
            string result;
            FtpWebResponse response = null;

            try
            {


                // Create a request for the specified remote file name
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(szUri);
                request.Method = WebRequestMethods.Ftp.DownloadFile;
                // 60000 ms, so a request gives up after one minute.
                request.Timeout = 60000;
                request.UsePassive = true;
                request.UseBinary = true;
                request.KeepAlive = false;

                if (szCredentials != null)
                {
                    // The split limit of 2 keeps later colons in the password, so "u:p:w" gives
                    // user "u" and password "p:w"; a value with no colon leaves one element,
                    // creds[1] throws, and the catch returns an error string.
                    string[] creds = szCredentials.Split(new[] { ':' }, 2);
                    request.Credentials = new NetworkCredential(creds[0], creds[1]);
                }

                if (szProxy != null)
                {
                    WebProxy proxy = new WebProxy(szProxy);
                    if (szProxyCredentials != null)
                    {
                        string[] creds = szProxyCredentials.Split(new[] { ':' }, 2);
                        proxy.Credentials = new NetworkCredential(creds[0], creds[1]);
                    }
                    request.Proxy = proxy;
                }

                // Send the ftp request
                response = (FtpWebResponse)request.GetResponse();
                Logger.Log.Info(string.Format("Response status: {0} [{1}]", response.StatusCode, response.StatusDescription));
                long bytesRecvdTotal = 0;
                // Passed unchanged to listeners as ByteTotal.
                long total = response.ContentLength;
                Logger.Log.Info("Bytes to receive: " + total);

                // Allocate byte buffer to hold data that we will downloaded
                using (var fileStream = new FileStream(Tools.resFileName, FileMode.Create))
                {
                    var stream = response.GetResponseStream();

                    int bytesRecvd;

                    byte[] data = new byte[2048];

                    // Each read returns at most 2048 bytes, and the loop ends when a read returns
                    // 0.
                    while ((bytesRecvd = stream.Read(data, 0, data.Length)) > 0)
                    {
                        fileStream.Write(data, 0, bytesRecvd);
                        bytesRecvdTotal += bytesRecvd;

                        // Check to see if the user wanted to cancel
                        if (Tools._cancelDownload)
                        {
                            request.Abort();
                            stream.Close();
                            fileStream.Close();
                            break;
                        }

                        OnDownloadProgress(new DownloadFileProgressEventArgs
                        {
                            RunningByteTotal = bytesRecvdTotal,
                            ByteTotal = total
                        });
                    }

                    // On cancel the response is left open here and closed further down, after the
                    // status is logged.
                    if (Tools._cancelDownload == false)
                        response.Close();
                }

                // Runs after the using block has closed the file stream, so the partial file can
                // be deleted.
                if (Tools._cancelDownload == true)
                {
                    //delete unfinished download
                    if (File.Exists(Tools.resFileName))
                        File.Delete(Tools.resFileName);
                    

                    // Setting this lets the wait loop in Tools.CancelDownload return.
                    Tools._cancelComplete = true;
                    result = "User cancelled";
                }
                else
                    result = response.StatusCode.ToString();

                Logger.Log.Info(response.StatusDescription);
                response.Close();
            }
            catch (Exception ex)
            {
                if (response != null)
                    response.Close();
                return "Error: " + ex.Message + "\nStack:" + ex.StackTrace;
            }
            finally
            {
                // Cleared on every exit path, so a caller waiting in CancelDownload is released
                // even after an error.
                Tools._dloadInProcess = false;
            }

            return result;
        }



    }
}
