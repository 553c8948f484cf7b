<%@ Page Title="Peer-to-peer failures (range)" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="RP_P2PFailureSummary_Range.aspx.cs" Inherits="RP_P2PFailureSummary_Range" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Peer-to-peer sessions and failures between two dates, per pool</h2>
    <p>From <telerik:RadDatePicker ID="RadDatePicker1" runat="server" />
       to <telerik:RadDatePicker ID="RadDatePicker2" runat="server" />
       <asp:Button runat="server" Text="Show" /></p>
    <telerik:RadGrid ID="RadGrid1" runat="server" CssClass="RadGrid" OnNeedDataSource="RadGrid1_NeedDataSource" />
</asp:Content>
