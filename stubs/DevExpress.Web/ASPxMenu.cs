// Stand-in for the ASPxPopupMenu and ASPxNavBar of the commercial DevExpress.Web library, which no registry serves.
namespace DevExpress.Web.ASPxMenu {
    using System.Collections.Generic;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Renders a hidden div of items that hide it and pass their name to the ItemClick handler; the
    /// client object's ShowAtPos places and shows it.
    /// </summary>
    [ParseChildren(true)]
    public class ASPxPopupMenu : WebControl {
        public string ClientInstanceName { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public List<MenuItem> Items { get; } = new List<MenuItem>();
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public MenuClientSideEvents ClientSideEvents { get; set; } = new MenuClientSideEvents();
        protected override void Render(HtmlTextWriter writer) {
            writer.Write("<div id=\"{0}\" style=\"display:none;position:absolute;background:#fff;border:1px solid\">", ClientID);
            foreach (MenuItem item in Items)
                writer.Write("<div onclick=\"this.parentNode.style.display='none';{0}({1},{{item:{{name:'{2}'}}}})\">{3}</div>",
                    ClientSideEvents.ItemClick, ClientInstanceName, item.Name, HttpUtility.HtmlEncode(item.Text));
            writer.Write("</div><script>var {0}={{ShowAtPos:function(x,y){{var s=document.getElementById('{1}').style;" +
                "s.left=x+'px';s.top=y+'px';s.display='block';}}}};</script>", ClientInstanceName, ClientID);
        }
    }
    public class MenuItem {
        public string Name { get; set; }
        public string Text { get; set; }
    }
    public class MenuClientSideEvents {
        public string ItemClick { get; set; }
    }
}
namespace DevExpress.Web.ASPxNavBar {
    public class ASPxNavBar : System.Web.UI.WebControls.WebControl {
    }
}
