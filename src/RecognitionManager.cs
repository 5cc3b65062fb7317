/*
 * GetRecognitionResult sends the image through MakePredictionRequest, which parses the
 * predictions, sorts them by probability and trims them against two thresholds. Each remaining
 * prediction is then kept if its tag is the EAC tag, which sets IsEACCode. It is also kept if
 * GetByRecTag finds a label, and then it carries that label's name and id. Any other prediction is
 * reported as an analytics event and dropped. The prediction key and URL come from environment
 * variables, with placeholder fallbacks.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using EcoLabelIntern.Services;
using EcoLabelIntern.Models;
using YandexMetricaPCL;

namespace EcoLabelIntern
{
    /// <summary>
    /// Sends a photo to the Custom Vision prediction endpoint. Only predictions whose tag matches
    /// an eco-label's RecTag, or is the EAC mark's, are kept.
    /// </summary>
    public class RecognitionManager
    {
        private IDataStore _dataStore;

        /// <summary>
        /// A top prediction at or above 0.9 counts as confident. Below that, 0.45 is the lowest top
        /// probability for which any results are returned.
        /// </summary>
        private const double confidItemRecognthreshold = 0.9;
        private const double probItemRecognthreshold = 0.45;

        private readonly string constUPCCode = "UPC-code";
        private readonly string constEACCode = "EAC";

        public RecognitionManager(IDataStore dataStore)
        {
            _dataStore = dataStore;
        }

        public async Task<List<RecognitionResult>> GetRecognitionResult(byte[] imageBytes)
        {
            YandexMetrica.Implementation.ReportEvent("Recognition started");
            var recognitions = await MakePredictionRequest(imageBytes);
            List<RecognitionResult> result = new List<RecognitionResult>();

            foreach (RecognitionResult rec in recognitions)
            {
                // The EAC check is an exact, case-sensitive match and runs before the store
                // lookup, so an EAC prediction is kept even without a matching label.
                if (rec.Tag == constEACCode)
                {
                    rec.IsEACCode = true;
                    result.Add(rec);
                    continue;
                }
                // GetByRecTag lowercases both sides, so this lookup is case-insensitive.
                EcoLabel label = _dataStore.GetByRecTag(rec.Tag.ToLower());
                if (label != null)
                {
                    rec.EcoLabelName = label.Name;
                    rec.EcoLabelId = label.Id;
                    result.Add(rec);
                }
                else
                {
                    YandexMetrica.Implementation.ReportEvent("Tag resolving",
                        new Dictionary<string, string>
                        {
                                    { "Info", "Tag " + rec.Tag + " not found among EcoLabels" }
                        });
                }
            }

            return result;
        }


        private async Task<List<RecognitionResult>> MakePredictionRequest(byte[] imageBytes)
        {
            using HttpClient client = new HttpClient();

            // Request headers - ECOLABELS_PREDICTION_KEY holds your valid Prediction-Key.
            client.DefaultRequestHeaders.Add("Prediction-Key", Environment.GetEnvironmentVariable("ECOLABELS_PREDICTION_KEY") ?? "<PREDICTION_KEY>");

            // Prediction URL - ECOLABELS_PREDICTION_URL holds your valid Prediction URL.
            string url = Environment.GetEnvironmentVariable("ECOLABELS_PREDICTION_URL") ?? "https://southcentralus.api.cognitive.microsoft.com/customvision/v2.0/Prediction/<PROJECT_ID>/image";

            var recognitions = new List<RecognitionResult>();

            using (var content = new ByteArrayContent(imageBytes))
            {
                content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                using var response = await client.PostAsync(url, content);
                if (response.IsSuccessStatusCode)
                {
                    // Expects a JSON object with a predictions array whose items have tagName and
                    // probability. A missing member throws at run time through the dynamic binder,
                    // and neither that nor a network exception is caught in this class.
                    dynamic resObj = JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync());
                    foreach (var el in resObj.predictions)
                    {
                        recognitions.Add(new RecognitionResult
                        {
                            Tag = el.tagName,
                            RecognPercent = el.probability
                        });
                    }
                }
                else
                {
                    YandexMetrica.Implementation.ReportEvent("Recognition response error",
                        new Dictionary<string, string>
                        {
                                    { "Status:", response.StatusCode.ToString() }
                        });
                }
            }

            // Sorted highest first. For [0.95, 0.93, 0.2], both top values are at or above 0.9, so
            // up to 20 results come back, including 0.2. For [0.95, 0.5], only the first is
            // returned. For [0.6, 0.3], up to 20 are returned. For [0.4], the result is empty.
            recognitions = recognitions.OrderByDescending(r => r.RecognPercent).ToList();

            if (recognitions.Count > 0)
            {
                if (recognitions[0].RecognPercent >= confidItemRecognthreshold)
                {
                    if (recognitions.Count > 1 && recognitions[1].RecognPercent >= confidItemRecognthreshold)
                        return recognitions.Take(20).ToList();
                    else
                        return recognitions.Take(1).ToList();
                }
                else if (recognitions[0].RecognPercent >= probItemRecognthreshold)
                {
                    return recognitions.Take(20).ToList();
                }
                else
                {
                    return new List<RecognitionResult>();
                }
            }
            else
            {
                // Reached when the response had an error status or held no predictions; the list
                // is empty.
                return recognitions;
            }
        }
    }
}
