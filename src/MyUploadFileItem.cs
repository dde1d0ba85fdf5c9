/*
 * Subclass of AntDesign's UploadFileItem that adds only a public constructor.
 */
using AntDesign;

namespace Oblalix.Web.Common;

public class MyUploadFileItem: UploadFileItem
{
    public MyUploadFileItem()
    {
    }
}
