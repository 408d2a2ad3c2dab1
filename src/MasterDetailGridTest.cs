/*
 * Shows a master grid of users with a nested detail grid of each user's projects. The user list is
 * built once per session by DataService and kept in session state. Every later read and change
 * goes through the Users property, so edits made in callbacks last for the whole session. Each
 * detail grid binds on demand through its master row key. A custom callback resets one project's
 * status to New and rebinds that grid. While detail rows render, each row's status is collected
 * into a cpStatus client property keyed by visible index.
 */
namespace MasterDetailGridTest {
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Collections.Generic;
    using DevExpress.Web.ASPxGridView;
    using DevExpress.Web.ASPxMenu;
    using DevExpress.Web.ASPxNavBar;
    using System.ComponentModel;

    /// <summary>
    /// Application and session event handlers all have empty bodies, so nothing runs on these
    /// events.
    /// </summary>
    public class Global : System.Web.HttpApplication {
        void Application_Start(object sender, EventArgs e) {
        }
        void Application_End(object sender, EventArgs e) {
        }
        void Application_Error(object sender, EventArgs e) {
        }
        void Session_Start(object sender, EventArgs e) {
        }
        void Session_End(object sender, EventArgs e) {
        }
    }

    public class SiteMaster : System.Web.UI.MasterPage {
        protected ContentPlaceHolder HeadContent;
        protected Menu NavigationMenu;
        protected ContentPlaceHolder MainContent;
        protected void Page_Load(object sender, EventArgs e) {
        }
    }
    public class _Default : System.Web.UI.Page {
        protected ASPxGridView gvMaster;
        protected ASPxPopupMenu detailContextMenu;
        /// <summary>
        /// The first read in a session calls GetUsers and stores the list in Session["Data"]. Later
        /// reads return that same list object, so changes to users or their projects persist for
        /// the session. The setter replaces the list outright.
        /// </summary>
        public List<User> Users {
            get {
                if (Session["Data"] == null)
                    Session["Data"] = DataService.GetUsers();
                return (List<User>)Session["Data"];
            }
            set { Session["Data"] = value; }
        }
        protected void Page_Load(object sender, EventArgs e) {
            // The master grid gets its data source on every request, postbacks included, and is
            // bound on first load.
            gvMaster.DataSource = Users;
            if (!IsPostBack) {
                gvMaster.DataBind();
            }
        }
        /// <summary>
        /// Reads the ID of the master row at this visible index and looks up that user. For
        /// example, Jim (ID 2) was created without projects, so his row shows no expand button.
        /// </summary>
        protected void gvMaster_DetailRowGetButtonVisibility(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewDetailRowButtonEventArgs e) {
            User user = Users.Find(u => u.ID == (int)gvMaster.GetRowValues(e.VisibleIndex, new string[] { "ID" }));
            if (!user.HasProjects())
                e.ButtonState = GridViewDetailRowButtonState.Hidden;
        }
        /// <summary>
        /// The master row key is the user ID. Binding to that user's Projects list from session
        /// means each detail grid shows only its own user's projects.
        /// </summary>
        protected void gvDetail_BeforePerformDataSelect(object sender, EventArgs e) {
            var grid = sender as ASPxGridView;
            var currentUserID = (int)grid.GetMasterRowKeyValue();
            grid.DataSource = Users.Find(u => u.ID == currentUserID).Projects;
        }
        /// <summary>
        /// e.Parameters holds a visible row index as text. That index gives the project ID, whose
        /// status in the session list is set to New before the grid rebinds to show it. For
        /// example, on John's grid with rows in list order, "1" picks project 2 and changes it from
        /// Failed to New.
        /// </summary>
        protected void gvDetail_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e) {
            var grid = sender as ASPxGridView;
            int projectID = (int)grid.GetRowValues(int.Parse(e.Parameters), new string[] { "ID" });
            var currentUserID = (int)grid.GetMasterRowKeyValue();
            var projects = Users.Find(u => u.ID == currentUserID).Projects;
            projects.Find(p => p.ID == projectID).Status = ProjectStatus.New;
            grid.DataSource = projects;
            grid.DataBind();
        }
        protected void gvDetail_HtmlRowCreated(object sender, ASPxGridViewTableRowEventArgs e) {
            // Header, footer and other non-data rows are skipped, so only project rows add
            // entries.
            if (e.RowType != GridViewRowType.Data)
                return;
            var status = (ProjectStatus)e.GetValue("Status");
            ASPxGridView grid = sender as ASPxGridView;
            Dictionary<int, ProjectStatus> statusesDict;
            // During one render, every data row adds or overwrites its own entry in the same
            // dictionary; the first data row creates it. Keying by visible index lets client code
            // look up a row's status by its index.
            if (grid.JSProperties.ContainsKey("cpStatus")) {
                statusesDict = (Dictionary<int, ProjectStatus>)grid.JSProperties["cpStatus"];
                if (statusesDict.ContainsKey(e.VisibleIndex)) {
                    statusesDict[e.VisibleIndex] = status;
                } else {
                    statusesDict.Add(e.VisibleIndex, status);
                }
                grid.JSProperties["cpStatus"] = statusesDict;
            }
            else {
                statusesDict = new Dictionary<int, ProjectStatus>();
                statusesDict.Add(e.VisibleIndex, status);
                grid.JSProperties.Add("cpStatus", statusesDict);
            }
        }
    }
    public class About : System.Web.UI.Page {
        protected void Page_Load(object sender, EventArgs e) {
        }
    }
    public class User {
        private string m_fullName;
        int id;
        string userName;
        string firstName;
        string lastName;
        List<Project> projects;
        /// <summary>
        /// Starting with an empty list lets HasProjects work for users created without projects,
        /// such as Jim and Robert.
        /// </summary>
        public User() {
            Projects = new List<Project>();
        }

        public int ID {
            get { return id; }
            set { id = value; }
        }
        public string UserName {
            get { return userName; }
            set { userName = value; }
        }
        public string FirstName {
            get { return firstName; }
            set { firstName = value; }
        }
        public string LastName {
            get { return lastName; }
            set { lastName = value; }
        }
        public List<Project> Projects {
            get { return projects; }
            set { projects = value; }
        }
        /// <summary>
        /// Last name comes first: John Doe gives "Doe, John".
        /// </summary>
        public string FullName {
            get {
                return string.Format("{0}, {1}", LastName, FirstName);
            }
        }
        public bool HasProjects() {
            return Projects.Count > 0;
        }
    }
    public class Project {
        int id;
        string name;
        ProjectStatus status;
        /// <summary>
        /// New is the default status. An object initializer that sets Status runs after the
        /// constructor, so its value replaces New.
        /// </summary>
        public Project() {
            Status = ProjectStatus.New;
        }
        public int ID {
            get { return id; }
            set { id = value; }
        }
        public string Name {
            get { return name; }
            set { name = value; }
        }
        public ProjectStatus Status {
            get { return status; }
            set { status = value; }
        }
    }
    /// <summary>
    /// Each GetUsers call builds a fresh list of four users; only John and Alison get projects.
    /// Project IDs 1 to 6 are unique across both lists.
    /// </summary>
    [DataObject(true)]
    public class DataService {
        [DataObjectMethod(DataObjectMethodType.Select, true)]
        public static List<User> GetUsers() {
            return new List<User>() {
                new User() { ID = 1, UserName = "JohnDoe", FirstName = "John", LastName = "Doe", Projects = GetSomeProjects() },
                new User() { ID = 2, UserName = "JimDoe", FirstName = "Jim", LastName = "Doe" },
                new User() { ID = 3, UserName = "RobertDoe", FirstName = "Robert", LastName = "Doe" },
                new User() { ID = 4, UserName = "AlisonDoe", FirstName = "Alison", LastName = "Doe", Projects = GetSomeProjects2() }
            };
        }
        [DataObjectMethod(DataObjectMethodType.Select, false)]
        static List<Project> GetSomeProjects() {
            return new List<Project>() {
                new Project() { ID = 1, Name = "Test1" },
                new Project() { ID = 2, Name = "Test2", Status = ProjectStatus.Failed },
                new Project() { ID = 3, Name = "Test3" }
            };
        }
        [DataObjectMethod(DataObjectMethodType.Select, false)]
        static List<Project> GetSomeProjects2() {
            return new List<Project>() {
                new Project() { ID = 4, Name = "Test4" },
                new Project() { ID = 5, Name = "Test5", Status = ProjectStatus.Failed },
                new Project() { ID = 6, Name = "Test6", Status = ProjectStatus.InProgress }
            };
        }
    }
    /// <summary>
    /// New is both the default for a new Project and the value the detail grid's custom callback
    /// resets a project to.
    /// </summary>
    public enum ProjectStatus {
        New,
        InProgress,
        Failed,
        Done
    }
}
