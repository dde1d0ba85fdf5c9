/*
 * Model of one menu entry that nests into a tree through ChildMenus. Each property carries
 * DisplayName and Display with the same label, so code that reads either attribute gets the same
 * text. FillDataToExcelHelper, for example, matches header cells to the Display name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Common.Models
{
    /// <summary>
    /// Required makes DisplayName and Url mandatory in data-annotation validation; UniqueId,
    /// ParentId, MenuType and ChildMenus may be null.
    /// </summary>
    public class MenuInformationModel
    {
        /// <summary>
        ///  菜单名
        /// </summary>
        [Required]
        [Oblalix.Net.Basic.Export()]
        [DisplayName("菜单名")]
        [System.ComponentModel.DataAnnotations.Display(Name = "菜单名")]
        public string DisplayName { get; set; }

        /// <summary>
        ///  地址
        /// </summary>
        [Required]
        [Oblalix.Net.Basic.Export()]
        [DisplayName("地址")]
        [System.ComponentModel.DataAnnotations.Display(Name = "地址")]
        public string Url { get; set; }

        /// <summary>
        ///  唯一id
        /// </summary>
        [Oblalix.Net.Basic.Export()]
        [DisplayName("唯一id")]
        [System.ComponentModel.DataAnnotations.Display(Name = "唯一id")]
        public string UniqueId { get; set; }

        /// <summary>
        ///  父级id
        /// </summary>
        [Oblalix.Net.Basic.Export()]
        [DisplayName("父级id")]
        [System.ComponentModel.DataAnnotations.Display(Name = "父级id")]
        public string ParentId { get; set; }


        /// 菜单类型
        [Oblalix.Net.Basic.Export()]
        [DisplayName("菜单类型")]
        [System.ComponentModel.DataAnnotations.Display(Name = "菜单类型")]
        public string MenuType { get; set; }

        /// <summary>
        ///  子菜单
        /// </summary>
        [Oblalix.Net.Basic.Export()]
        [DisplayName("子菜单")]
        [System.ComponentModel.DataAnnotations.Display(Name = "子菜单")]
        public List<MenuInformationModel> ChildMenus { get; set; }
    }
}
