<%@ Page Title="Template" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="template.aspx.cs" Inherits="template" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <telerik:RadSkinManager ID="RadSkinManager1" runat="server" />
    <telerik:RadFormDecorator ID="RadFormDecorator1" runat="server" />
    <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="LoadingPanel1" runat="server" />
    <h2>Template</h2>
</asp:Content>
