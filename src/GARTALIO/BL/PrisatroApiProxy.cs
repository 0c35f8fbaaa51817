/*
 * Sends a JSON request to a configured bill service over HTTP and reduces the reply to its
 * Resultado flag. The endpoint is built once from the prisatro_api setting when the type
 * initializes, so a changed setting takes effect only when the process restarts.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace GARTALIO.BL
{
    /// <summary>
    /// Esta clase es un proxy para PRISATRO_API
    /// </summary>
    public class PrisatroApiProxy
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(PrisatroApiProxy));
        private static readonly string PrisatroApi = ConfigurationManager.AppSettings["prisatro_api"];
        private static readonly string billServiceEndpoint = $"{PrisatroApi}/billservice";
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Posts the request as JSON to "&lt;prisatro_api&gt;/billservice" with credentialsWs sent
        /// verbatim as the Authorization header. Returns true only when the reply's "Resultado" is
        /// true; response is filled only then and stays null on false or on any exception.
        /// </summary>
        public static bool sendBillService(string credentialsWs, IDictionary<string, object> request, out IDictionary<string, object> response)
        {
            response = null;
            try
            {
                HttpWebRequest hw = (HttpWebRequest)WebRequest.Create(billServiceEndpoint);
                // ContentLength is the UTF-8 byte count, not the character count, so non-ASCII
                // text in the JSON still matches the body sent.
                hw.ContentType = "application/json; charset=utf-8";
                hw.Method = "POST";
                hw.Headers.Add(HttpRequestHeader.Authorization, credentialsWs);

                string json = JsonConvert.SerializeObject(request);
                byte[] jsonBytes = Encoding.UTF8.GetBytes(json);
                hw.ContentLength = jsonBytes.Length;

                using (Stream stream = hw.GetRequestStream())
                {
                    stream.Write(jsonBytes, 0, jsonBytes.Length);
                    // GetResponse is called after the body is written, and HTTP error statuses
                    // surface as a WebException.
                    using (StreamReader sr = new StreamReader(hw.GetResponse().GetResponseStream()))
                    {
                        dynamic result = JsonConvert.DeserializeObject(sr.ReadToEnd());
                        // A reply without Resultado makes the bool cast throw, and the general
                        // catch turns that into false.
                        bool resultado = (bool)result["Resultado"];
                        var mensaje = (string)result["Mensaje"];
                        if (resultado)
                        {
                            response = new Dictionary<string, object>
                            {
                                { "Resultado", resultado },
                                { "Mensaje", mensaje }
                            };

                            return resultado;
                        }

                        // When Resultado is false, the Mensaje is discarded.
                        return false;
                    }
                }
            }
            catch (WebException wex)
            {
                // The error response is disposed to release its connection before the error is
                // logged.
                wex.Response?.Dispose();
                _log.Error(wex);
                return false;
            }
            catch (Exception ex)
            {
                _log.Error(ex);
                return false;
            }
        }
    }
}
