/*
 * Downloads info and image files from a file server over HTTP, saves them to local paths, and
 * reads a file's Last-Modified time with a HEAD request. The base URL comes from an environment
 * variable, falling back to a default, and the three folder URLs are built from it by plain
 * concatenation. Each request uses a new HttpClient with a five-second timeout. Non-200 statuses
 * and caught exceptions are reported as analytics events and turned into null, false, an empty
 * string or DateTime.MinValue instead of being thrown.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using YandexMetricaPCL;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace EcoLabelIntern
{
    class FileLoader
    {
        // ECOLABELS_FILES_URL names the file server; its folders are info/, bigimages/ and smallimages/.
        readonly string filesUrl = Environment.GetEnvironmentVariable("ECOLABELS_FILES_URL") ?? "https://files.example/";
        public string InfoFileUrl => filesUrl + "info/";
        public string BigImagesUrl => filesUrl + "bigimages/";
        public string SmallImagesUrl => filesUrl + "smallimages/";


        /// <summary>
        /// On success the text is written as UTF-8 and returned; on failure nothing is written and
        /// "" is returned. An empty downloaded body also returns "", so the two cases look alike to
        /// the caller.
        /// </summary>
        public async Task<string> DownloadAndSaveInfoFile(string url, string localPath)
        {
            var str = await DownloadFileAsStringAsync(url);
            if (str != null)
            {
                File.WriteAllText(localPath, str, Encoding.UTF8);
                return str;
            }
            return "";
        }


        /// <summary>
        /// Returns true only after the bytes were fetched and written. An exception from the write
        /// is not caught here and reaches the caller.
        /// </summary>
        public async Task<bool> DownloadAndSaveImgFile(string url, string localPath)
        {
            var str = await DownloadFileAsImageAsync(url);
            if (str != null)
            {
                await File.WriteAllBytesAsync(localPath, str);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The status is checked on a first GET, and the returned bytes come from a second GET of
        /// the same url. An exception from either request, including a timeout, lands in the catch
        /// and yields null.
        /// </summary>
        async Task<byte[]> DownloadFileAsImageAsync(string url)
        {
            using var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
            try
            {
                using (var httpResponse = await httpClient.GetAsync(url))
                {
                    if(httpResponse.StatusCode == HttpStatusCode.OK)
                    {
                        return await httpClient.GetByteArrayAsync(url);
                    }
                    else
                    {
                        YandexMetrica.Implementation.ReportEvent("Non successful http get response in DownloadFileAsStringAsync",
                            new Dictionary<string, string>
                            {
                                { "Status:", httpResponse.StatusCode.ToString() }
                            });
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                YandexMetrica.Implementation.ReportEvent("Exception during http GET request to url: " + url + ", exception: " + ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the Last-Modified value in UTC, or DateTime.MinValue on a non-200 status or any
        /// exception.
        /// </summary>
        public async Task<DateTime> GetLastModifiedDate(string url)
        {
            using var httpClient = new HttpClient{ Timeout = TimeSpan.FromSeconds(5) };
            try
            {
                HttpMethod method = new HttpMethod("HEAD");

                var message = new HttpRequestMessage(method, url);

                using (var httpResponse = await httpClient.SendAsync(message))
                {
                    if(httpResponse.StatusCode == HttpStatusCode.OK)
                    {
                        // GetValues throws InvalidOperationException when the header is absent.
                        // The catch below turns that into DateTime.MinValue.
                        var lastModified = httpResponse.Content.Headers.GetValues("Last-Modified");
                        if (lastModified.Count() == 0)
                            return DateTime.MinValue;
                        // DateTime.Parse turns a GMT header into local time, and ToUniversalTime
                        // converts it back, so callers compare UTC values.
                        return (DateTime.Parse(lastModified.First())).ToUniversalTime();
                    }
                    else
                    {
                        YandexMetrica.Implementation.ReportEvent("GetLastModifiedDate for published file response error",
                            new Dictionary<string, string>
                            {
                                { "Status:", httpResponse.StatusCode.ToString() }
                            });
                        return DateTime.MinValue;
                    }
                }
            }
            catch (Exception ex)
            {
                YandexMetrica.Implementation.ReportEvent("Exception during http HEAD request to url: " + url + ", exception: " + ex.ToString());
                return DateTime.MinValue;
            }
        }


        /// <summary>
        /// Returns the body text only for status 200 and null otherwise. Timeouts surface as
        /// exceptions and are caught below.
        /// </summary>
        async Task<string> DownloadFileAsStringAsync(string url)
        {
            using var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

            try
            {
                using (var httpResponse = await httpClient.GetAsync(url))
                {
                    if (httpResponse.StatusCode == HttpStatusCode.OK)
                    {
                        return await httpResponse.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        YandexMetrica.Implementation.ReportEvent("Non successful http get response in DownloadFileAsStringAsync",
                            new Dictionary<string, string>
                            {
                                { "Status:", httpResponse.StatusCode.ToString() }
                            });
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                YandexMetrica.Implementation.ReportEvent("Exception during http GET request to url: " + url + ", exception: " + ex.ToString());
                return null;
            }
        }
    }
}
