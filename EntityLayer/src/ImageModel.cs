/*
 * Carries an image's bytes, size, reference id and timestamps. FileName and FilePath start empty
 * rather than null.
 */
using System;

public class ImageModel
{
    public string Id { get; set; }
    public long Size { get; set; }
    public byte[] Data { get; set; }
    public string RefrenceId { get; set; }
    public DateTime? CreatedTime { get; set; }
    public string FileName { get; set; } = string.Empty;
    public string FilePath { get; set; } = string.Empty;
    public object PreviewImage { get; set; }
}
