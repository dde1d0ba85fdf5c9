/*
 * Three website strings, held by LayoutStateService as its WebsiteProfile.
 */
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Common
{
    public class WebsiteProfileModel
    {
        public string WebsiteHost { get; set; }
        public string WebsiteDomain { get; set; }
        public string WebsiteFortherecord { get; set; }
    }
}
