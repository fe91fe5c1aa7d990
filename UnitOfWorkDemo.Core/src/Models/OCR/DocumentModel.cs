/*
 * Maps document layout JSON into nested objects. A block holds text or a table, table rows hold
 * cells, and each cell holds further blocks, so the tree can nest to any depth. The *Model types
 * bind every key through explicit JsonProperty names and also keep page span and bounding box. The
 * Block, TableBlock, Row, Cell and TextBlock types form a slimmer tree of the same shape that
 * drops those two and binds mostly by property name.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace UnitOfWorkDemo.Core.Models.OCR
{
    public class DocumentModel
    {
        [JsonProperty("blocks")]
        public List<BlockModel> Blocks { get; set; } = new List<BlockModel>();
    }

    public class BlockModel
    {
        [JsonProperty("blockId")]
        public string BlockId { get; set; }

        [JsonProperty("tableBlock")]
        public TableBlockModel TableBlock { get; set; }

        [JsonProperty("textBlock")]
        public TextBlockModel TextBlock { get; set; }

        [JsonProperty("pageSpan")]
        public PageSpanModel PageSpan { get; set; }

        [JsonProperty("boundingBox")]
        public BoundingBoxModel BoundingBox { get; set; }
    }

    public class TableBlockModel
    {
        [JsonProperty("bodyRows")]
        public List<TableRowModel> BodyRows { get; set; } = new List<TableRowModel>();
    }

    public class TableRowModel
    {
        [JsonProperty("cells")]
        public List<TableCellModel> Cells { get; set; } = new List<TableCellModel>();
    }

    public class TableCellModel
    {
        [JsonProperty("rowSpan")]
        public int RowSpan { get; set; }

        [JsonProperty("colSpan")]
        public int ColSpan { get; set; }

        /// <summary>
        /// Cells hold blocks again, which makes the structure recursive. Code that walks it must
        /// descend through cells back into blocks.
        /// </summary>
        [JsonProperty("blocks")]
        public List<BlockModel> Blocks { get; set; } = new List<BlockModel>();
    }

    public class TextBlockModel
    {
        [JsonProperty("text")]
        public string Text { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }

    public class PageSpanModel
    {
        [JsonProperty("pageStart")]
        public int PageStart { get; set; }

        [JsonProperty("pageEnd")]
        public int PageEnd { get; set; }
    }

    public class BoundingBoxModel
    {
        [JsonProperty("normalizedVertices")]
        public List<VertexModel> NormalizedVertices { get; set; } = new List<VertexModel>();
    }

    public class VertexModel
    {
        [JsonProperty("x")]
        public double X { get; set; }

        [JsonProperty("y")]
        public double Y { get; set; }
    }

    /// <summary>
    /// With no JsonProperty attributes, Json.NET matches these properties to keys by name and falls
    /// back to a case-insensitive match.
    /// </summary>
    public class Cell
    {
        public int RowSpan { get; set; }
        public int ColSpan { get; set; }
        public List<Block> Blocks { get; set; } = new List<Block>();
    }

    public class Row
    {
        public List<Cell> Cells { get; set; } = new List<Cell>();
    }

    public class TableBlock
    {
        public List<Row> BodyRows { get; set; } = new List<Row>();
    }

    public class Block
    {
        public string BlockId { get; set; }

        /// <summary>
        /// Keys such as pageSpan and boundingBox have no property here, and Json.NET skips unknown
        /// keys by default.
        /// </summary>
        [JsonProperty("textBlock")]
        public TextBlock TextBlock { get; set; }
        [JsonProperty("tableBlock")]
        public TableBlock TableBlock { get; set; }
    }

    public class TextBlock
    {
        public string Text { get; set; }
        public string Type { get; set; }
    }
}
