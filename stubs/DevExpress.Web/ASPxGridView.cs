// Stand-in for the ASPxGridView of the commercial DevExpress.Web library, which no registry serves.
// Postbacks take the place of the library's callbacks, and view state the place of its callback state.
namespace DevExpress.Web.ASPxGridView {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Renders a bound list as an HTML table whose columns are the value-type and string properties
    /// of the first item. Rows are copied into view state at DataBind, which runs again at
    /// PreRender only when no rows were saved. A row's +/- link posts back "expand:i", which
    /// toggles i in the view-state list of expanded rows. Each expanded row gets a container built
    /// from the DetailRow template and keyed by that row's KeyFieldName value, which nested grids
    /// read through GetMasterRowKeyValue. Other postback arguments raise CustomCallback, and
    /// JSProperties go into a client object that also has PerformCallback.
    /// </summary>
    [ParseChildren(false), ControlBuilder(typeof(GridViewBuilder))]
    public class ASPxGridView : WebControl, INamingContainer, IPostBackEventHandler {
        public object DataSource { get; set; }
        public string KeyFieldName { get; set; }
        public Dictionary<string, object> JSProperties { get; } = new Dictionary<string, object>();
        public GridViewTemplates Templates { get; private set; } = new GridViewTemplates();
        public GridViewClientSideEvents ClientSideEvents { get; private set; } = new GridViewClientSideEvents();
        public event EventHandler BeforePerformDataSelect;
        public event EventHandler<ASPxGridViewDetailRowButtonEventArgs> DetailRowGetButtonVisibility;
        public event EventHandler<ASPxGridViewCustomCallbackEventArgs> CustomCallback;
        public event EventHandler<ASPxGridViewTableRowEventArgs> HtmlRowCreated;

        string[] Fields { get { return (string[])ViewState["f"]; } }
        ArrayList Rows { get { return (ArrayList)ViewState["r"]; } }
        ArrayList Expanded { get { return (ArrayList)ViewState["e"] ?? new ArrayList(); } }

        protected override void AddParsedSubObject(object obj) {
            Templates = obj as GridViewTemplates ?? Templates;
            ClientSideEvents = obj as GridViewClientSideEvents ?? ClientSideEvents;
        }
        public override void DataBind() {
            BeforePerformDataSelect?.Invoke(this, EventArgs.Empty);
            var items = ((IEnumerable)DataSource).Cast<object>().ToList();
            var props = items.Take(1).SelectMany(i => i.GetType().GetProperties()).Where(p => p.PropertyType.IsValueType || p.PropertyType == typeof(string)).ToArray();
            ViewState["f"] = props.Select(p => p.Name).ToArray();
            ViewState["r"] = new ArrayList(items.Select(i => props.Select(p => p.GetValue(i, null)).ToArray()).ToArray());
        }
        public object GetRowValues(int visibleIndex, params string[] fieldNames) {
            var row = (object[])Rows[visibleIndex];
            var values = fieldNames.Select(f => row[Array.IndexOf(Fields, f)]).ToArray();
            return values.Length == 1 ? values[0] : values;
        }
        public object GetMasterRowKeyValue() {
            Control c = Parent;
            while (!(c is GridViewDetailRowTemplateContainer))
                c = c.Parent;
            return ((GridViewDetailRowTemplateContainer)c).KeyValue;
        }
        // Detail grids are made again as soon as the expanded rows are known, so that each gets back its own state.
        protected override void LoadViewState(object savedState) {
            base.LoadViewState(savedState);
            ChildControlsCreated = false;
            EnsureChildControls();
        }
        protected override void CreateChildControls() {
            Controls.Clear();
            foreach (int i in Expanded) {
                var container = new GridViewDetailRowTemplateContainer { ID = "d" + i, KeyValue = GetRowValues(i, KeyFieldName) };
                Templates.DetailRow.InstantiateIn(container);
                Controls.Add(container);
            }
        }
        public void RaisePostBackEvent(string eventArgument) {
            if (eventArgument.StartsWith("expand:")) {
                int i = int.Parse(eventArgument.Substring(7));
                var expanded = Expanded;
                if (expanded.Contains(i))
                    expanded.Remove(i);
                else
                    expanded.Add(i);
                ViewState["e"] = expanded;
                ChildControlsCreated = false;
            } else {
                CustomCallback?.Invoke(this, new ASPxGridViewCustomCallbackEventArgs { Parameters = eventArgument });
            }
        }
        protected override void OnPreRender(EventArgs e) {
            if (Rows == null)
                DataBind();
            Page.ClientScript.GetPostBackEventReference(this, "");
            base.OnPreRender(e);
        }
        protected override void Render(HtmlTextWriter writer) {
            writer.Write("<table id=\"{0}\" border=\"1\"><tr>{1}", ClientID, Templates.DetailRow == null ? "" : "<th></th>");
            foreach (string field in Fields)
                writer.Write("<th>{0}</th>", field);
            writer.Write("</tr>");
            for (int i = 0; i < Rows.Count; i++) {
                HtmlRowCreated?.Invoke(this, new ASPxGridViewTableRowEventArgs { Grid = this, VisibleIndex = i });
                writer.Write(ClientSideEvents.ContextMenu == null ? "<tr>" : "<tr oncontextmenu=\"{0}({1},{{objectType:'row',index:{2},htmlEvent:event}});return false\">",
                    ClientSideEvents.ContextMenu, ClientID, i);
                if (Templates.DetailRow != null) {
                    var args = new ASPxGridViewDetailRowButtonEventArgs { VisibleIndex = i };
                    DetailRowGetButtonVisibility?.Invoke(this, args);
                    writer.Write("<td>{0}</td>", args.ButtonState == GridViewDetailRowButtonState.Hidden ? "" :
                        string.Format("<a href=\"{0}\">{1}</a>", Page.ClientScript.GetPostBackClientHyperlink(this, "expand:" + i), Expanded.Contains(i) ? "-" : "+"));
                }
                foreach (object value in (object[])Rows[i])
                    writer.Write("<td>{0}</td>", HttpUtility.HtmlEncode(value));
                writer.Write("</tr>");
                Control detail = FindControl("d" + i);
                if (detail != null) {
                    writer.Write("<tr><td></td><td colspan=\"{0}\">", Fields.Length);
                    detail.RenderControl(writer);
                    writer.Write("</td></tr>");
                }
            }
            writer.Write("</table><script>var {0}={{PerformCallback:function(a){{__doPostBack('{1}',a);}}", ClientID, UniqueID);
            foreach (var p in JSProperties)
                writer.Write(",{0}:{1}", p.Key, Json(p.Value));
            writer.Write("};</script>");
        }
        /// <summary>
        /// Every value that is not a dictionary, numbers and booleans included, reaches the client
        /// as a quoted string, so 5 arrives as "5"; the library keeps numbers and booleans as they
        /// are.
        /// </summary>
        static string Json(object value) {
            var dict = value as IDictionary;
            if (dict == null)
                return HttpUtility.JavaScriptStringEncode(Convert.ToString(value), true);
            return "{" + string.Join(",", dict.Keys.Cast<object>().Select(k => Json(k) + ":" + Json(dict[k]))) + "}";
        }
    }
    // Mono's page compiler cannot build a template inside an inner property, so <Templates> and <ClientSideEvents> are parsed as child objects.
    public class GridViewBuilder : ControlBuilder {
        public override Type GetChildControlType(string tagName, IDictionary attribs) {
            return tagName == "Templates" ? typeof(GridViewTemplates) : tagName == "ClientSideEvents" ? typeof(GridViewClientSideEvents) : null;
        }
    }
    [ParseChildren(true)]
    public class GridViewTemplates : Control {
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(GridViewDetailRowTemplateContainer))]
        public ITemplate DetailRow { get; set; }
    }
    public class GridViewClientSideEvents : Control {
        public string ContextMenu { get; set; }
    }
    public class GridViewDetailRowTemplateContainer : Control, INamingContainer {
        public object KeyValue { get; set; }
    }
    public enum GridViewDetailRowButtonState { Default, Hidden }
    public enum GridViewRowType { Data }
    public class ASPxGridViewDetailRowButtonEventArgs : EventArgs {
        public int VisibleIndex { get; internal set; }
        public GridViewDetailRowButtonState ButtonState { get; set; }
    }
    public class ASPxGridViewCustomCallbackEventArgs : EventArgs {
        public string Parameters { get; internal set; }
    }
    public class ASPxGridViewTableRowEventArgs : EventArgs {
        internal ASPxGridView Grid;
        public GridViewRowType RowType { get { return GridViewRowType.Data; } }
        public int VisibleIndex { get; internal set; }
        public object GetValue(string fieldName) { return Grid.GetRowValues(VisibleIndex, fieldName); }
    }
}
