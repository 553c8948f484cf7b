<%@ Page Title="Call search" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="CDRSearch.aspx.cs" Inherits="RP_CDRSearch" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Call search</h2>
    <p>Part of a number or SIP address:
        <asp:TextBox ID="TextBox1" runat="server" Width="250px" />
        <asp:Button ID="Button1" runat="server" Text="Search" OnClick="Button1_Click" /></p>
    <telerik:RadGrid ID="RadGrid1" runat="server" CssClass="RadGrid" OnNeedDataSource="RadGrid1_NeedDataSource" OnSelectedIndexChanged="RadGrid1_SelectedIndexChanged" />
</asp:Content>
