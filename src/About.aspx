<%@ Page Title="About" Language="C#" MasterPageFile="~/Site.Master" Inherits="MasterDetailGridTest.About" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>About</h2>
    <p>Users in a master grid, each user's projects in a detail grid; right-click a project to reset its status to New.</p>
</asp:Content>
