/*
 * Holds the OCR response shape: an id, a list of pages with markdown text and image boxes, and
 * usage counts. The lowercase snake_case property names match the JSON keys directly, without
 * attributes.
 */
using System.Collections.Generic;

namespace UnitOfWorkDemo.Core.Models.OCR
{
    public class MistralOcrResponse
    {
        public string id { get; set; }
        public List<PageResult> pages { get; set; }
        public Usage usage { get; set; }
    }

    public class PageResult
    {
        public int index { get; set; }
        public string markdown { get; set; }
        public List<ImageInfo> images { get; set; }
    }

    public class ImageInfo
    {
        public string id { get; set; }
        /// <summary>
        /// The image corner coordinates are typed as strings, so numeric use needs parsing.
        /// </summary>
        public string top_left_x { get; set; }
        public string top_left_y { get; set; }
        public string bottom_right_x { get; set; }
        public string bottom_right_y { get; set; }
    }

    public class Usage
    {
        public int pages_processed { get; set; }
        public int doc_size_bytes { get; set; }
    }
}
