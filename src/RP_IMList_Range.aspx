<%@ Page Title="Instant messages" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="RP_IMList_Range.aspx.cs" Inherits="RP_IMList_Range" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Archived instant messages</h2>
    <p>Sent after <telerik:RadDatePicker ID="RadDatePicker1" runat="server" AutoPostBack="true" />
        and before <telerik:RadDatePicker ID="RadDatePicker2" runat="server" AutoPostBack="true" /></p>
    <telerik:RadGrid ID="RadGrid1" runat="server" CssClass="RadGrid" OnNeedDataSource="RadGrid1_NeedDataSource" OnPreRender="RadGrid1_PreRender" />
</asp:Content>
