/*
 * Subclass of UploadFileResponseModel that adds only a public parameterless constructor.
 */
using AntDesign;

namespace Oblalix.Web.Common;

public class UploadFileInfo: UploadFileResponseModel
{
    public UploadFileInfo()
    {
    }
}
