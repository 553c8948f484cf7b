<%@ Page Title="Home" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="_Default.aspx.cs" Inherits="_Default" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Reports</h2>
    <p>Licensed to: <asp:Label ID="companyLabel" runat="server" /></p>
    <p>Choose a report from the menu above.</p>
</asp:Content>
