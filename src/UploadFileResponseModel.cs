/*
 * Describes an uploaded file and decides from its extension whether it is an image. IsPicture
 * fills Extension from FileName when Extension is empty. It then compares Extension, ignoring
 * case, against the shared ImageExtensions list.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace Oblalix.Web.Common;

public class UploadFileResponseModel
{
    /// <summary>
    /// This list is static and settable, so replacing it changes IsPicture for every instance. Each
    /// entry includes the leading dot.
    /// </summary>
    public static string[] ImageExtensions { get; set; } = new[]
    {
        ".jpg",
        ".png",
        ".gif",
        ".ico",
        ".jfif",
        ".jpeg",
        ".bmp",
        ".tga",
        ".svg",
        ".tif",
        ".webp"
    };

    [DefaultValue(null)]
    public string Key { get; set; }
    [DefaultValue(null)]
    public string FileName { get; set; }
    [DefaultValue(null)]
    public string Extension { get; set; }
    [DefaultValue(null)]
    public string ContentType { get; set; }
    [DefaultValue(0)]
    public long? Size { get; set; }
    [DefaultValue(null)]
    public string Url { get; set; }
    [DefaultValue(null)]
    public string ThumbUrl { get; set; }
    [DefaultValue(null)]
    public string State { get; set; }

    /// <summary>
    /// 是否是图片
    /// </summary>
    [DefaultValue(false)]
    public bool IsPicture()
    {
        if (string.IsNullOrEmpty(Extension))
        {
            var pos = FileName.LastIndexOf('.');
            if (pos < 0)
            {
                return false;
            }
            else
            {
                // The extension found here is stored on the object. Example: "photo.JPG" sets
                // Extension to ".JPG", which matches ".jpg". "archive.tar.gz" gives ".gz", and a
                // name with no dot returns false above.
                Extension = FileName[pos..];
            }
        }

        return ImageExtensions.Any(imageExt => imageExt.Equals(Extension, StringComparison.InvariantCultureIgnoreCase));
    }
}
