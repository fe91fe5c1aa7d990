/*
 * Builds the body of an OCR request: a document reference plus a model name that defaults to
 * mistral-ocr-latest.
 */
using Newtonsoft.Json;
using System;

namespace UnitOfWorkDemo.Core.Models.OCR
{
    public class OcrRequest
    {
        [JsonProperty("document")]
        public OcrDocument Document { get; set; }

        [JsonProperty("model")]
        public string Model { get; set; } = "mistral-ocr-latest";
    }

    public class OcrDocument
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("document_url")]
        public string DocumentUrl { get; set; }

        /// <summary>
        /// Only FileId is left out of the JSON when null. Type and DocumentUrl are written as null
        /// under the default settings.
        /// </summary>
        [JsonProperty("file_id", NullValueHandling = NullValueHandling.Ignore)]
        public string FileId { get; set; }
    }
}
