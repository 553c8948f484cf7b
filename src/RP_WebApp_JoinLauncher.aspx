<%@ Page Title="Join launcher" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="RP_WebApp_JoinLauncher.aspx.cs" Inherits="RP_WebApp_JoinLauncher" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <telerik:RadSkinManager ID="RadSkinManager1" runat="server" />
    <telerik:RadFormDecorator ID="RadFormDecorator1" runat="server" />
    <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="LoadingPanel1" runat="server" />
    <h2>Web app join launcher, last month</h2>
    <h3><asp:Label ID="Label7" runat="server" Text="Join requests per client" /></h3>
    <telerik:RadGrid ID="RadGrid1" runat="server" CssClass="RadGrid" OnNeedDataSource="RadGrid1_NeedDataSource" />
    <h3><asp:Label ID="Label8" runat="server" Text="Join requests per diagnostic" /></h3>
    <telerik:RadGrid ID="RadGrid2" runat="server" CssClass="RadGrid" OnNeedDataSource="RadGrid2_NeedDataSource" />
</asp:Content>
