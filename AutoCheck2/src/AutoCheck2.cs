using System;
using System.Text;
using System.Net;
using System.IO;

namespace AutoCheck2
{
    public class AutoCheck2
    {
        private static string BuildsURL = "http://updates.example/build/latestbuild.php";

        /// <summary>
        /// Connect to the update servers and retrieve the latest build information
        /// </summary>
        /// <param name="sProductCode">The product code</param>
        /// <param name="sLanguageId">The language ID</param>
        /// <param name="sCurrentBuild">The build of the instance (ie. the build of the calling file)</param>
        /// <param name="bIsEvaluation">Are we evaluating the product or not?</param>
        /// <param name="sLicenseKey">Licence key sent along with the request, if any</param>
        /// <returns>The latest information</returns>
        public static string AutoCheckEx(string sProductCode, string sLanguageId, string sCurrentBuild, bool bIsEvaluation, string sLicenseKey)
        {
            StringBuilder sbResponse = new StringBuilder();
            byte[] data = new byte[8192];
            string strSend, strSendSerial;
            string str = "";
            strSend = "{0}?prodcode={1}&langid={2}&CurrentBuild={3}&eval={4}";
            strSendSerial = "{0}?prodcode={1}&langid={2}&CurrentBuild={3}&eval={4}&serial={5}";
            HttpWebResponse response = null;
            try
            {
                if (sLicenseKey == null)
                    str = String.Format(strSend, BuildsURL, sProductCode, sLanguageId, sCurrentBuild, bIsEvaluation ? "1" : "0");
                else if (sLicenseKey.Trim().Length == 0)
                    str = String.Format(strSend, BuildsURL, sProductCode, sLanguageId, sCurrentBuild, bIsEvaluation ? "1" : "0");
                else
                    str = String.Format(strSendSerial, BuildsURL, sProductCode, sLanguageId, sCurrentBuild, bIsEvaluation ? "1" : "0", sLicenseKey.Trim());

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(str);

                // Execute the request
                response = (HttpWebResponse)request.GetResponse();

                Stream stream = response.GetResponseStream();
                int count = 0;

                do
                {
                    //get from stream
                    count = stream.Read(data, 0, data.Length);

                    if (count != 0)
                    {
                        //store in buffer
                        sbResponse.Append(Encoding.ASCII.GetString(data, 0, count));
                    }

                }
                while (count > 0); // any more data to read?

                str = sbResponse.ToString();
            }
            catch (Exception e)
            {
                Console.WriteLine("AutoCheckEx(): " + e.Message);
                str = "-1";
            }
            finally
            {
                // Closing the response also closes its stream and frees the connection.
                if (response != null)
                    response.Close();
            }
            return str;
        }
    }
}
