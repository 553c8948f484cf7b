<%@ Page Title="Parked calls" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="LD_ParkedCalls.aspx.cs" Inherits="LD_ParkedCalls" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Calls parked now</h2>
    <asp:Timer ID="parkTimer" runat="server" Interval="10000" OnTick="parkTimer_Tick" />
    <telerik:RadGrid ID="RadGrid1" runat="server" CssClass="RadGrid" />
</asp:Content>
