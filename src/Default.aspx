<%@ Page Title="Home" Language="C#" MasterPageFile="~/Site.Master" Inherits="MasterDetailGridTest._Default" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <dx:ASPxGridView ID="gvMaster" runat="server" KeyFieldName="ID" OnDetailRowGetButtonVisibility="gvMaster_DetailRowGetButtonVisibility">
        <Templates>
            <DetailRow>
                <dx:ASPxGridView ID="gvDetail" runat="server" OnBeforePerformDataSelect="gvDetail_BeforePerformDataSelect"
                    OnCustomCallback="gvDetail_CustomCallback" OnHtmlRowCreated="gvDetail_HtmlRowCreated">
                    <ClientSideEvents ContextMenu="onDetailContextMenu" />
                </dx:ASPxGridView>
            </DetailRow>
        </Templates>
    </dx:ASPxGridView>
    <dx:ASPxPopupMenu ID="detailContextMenu" runat="server" ClientInstanceName="detailContextMenu">
        <Items>
            <dx:MenuItem Name="Reset" Text="Reset status to New" />
        </Items>
        <ClientSideEvents ItemClick="onDetailMenuItemClick" />
    </dx:ASPxPopupMenu>
    <script>
        var menuGrid, menuIndex;
        function onDetailContextMenu(s, e) {
            if (s.cpStatus[e.index] == 'New')
                return;
            menuGrid = s;
            menuIndex = e.index;
            detailContextMenu.ShowAtPos(e.htmlEvent.pageX, e.htmlEvent.pageY);
        }
        function onDetailMenuItemClick(s, e) {
            if (e.item.name == 'Reset')
                menuGrid.PerformCallback(menuIndex);
        }
    </script>
</asp:Content>
