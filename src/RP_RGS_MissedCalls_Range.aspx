<%@ Page Title="Response Group missed calls" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="RP_RGS_MissedCalls_Range.aspx.cs" Inherits="RP_RGS_MissedCalls_Range" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <telerik:RadSkinManager ID="RadSkinManager1" runat="server" />
    <telerik:RadFormDecorator ID="RadFormDecorator1" runat="server" />
    <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="LoadingPanel1" runat="server" />
    <h2>Response Group calls no agent answered</h2>
    <p>
        <asp:Label ID="Label13" runat="server" Text="From:" /> <telerik:RadDatePicker ID="RadDatePicker1" runat="server" />
        <asp:Label ID="Label7" runat="server" Text="To:" /> <telerik:RadDatePicker ID="RadDatePicker2" runat="server" />
        <asp:Button ID="ShowButton" runat="server" Text="Show" />
    </p>
    <telerik:RadGrid ID="RadGrid1" runat="server" CssClass="RadGrid" OnNeedDataSource="RadGrid1_NeedDataSource" />
    <telerik:RadHtmlChart ID="RadHtmlChart1" runat="server" Width="450px">
        <ChartTitle Text="Missed calls per agent" />
        <PlotArea><Series><telerik:PieSeries DataFieldY="Val" NameField="Name" /></Series></PlotArea>
    </telerik:RadHtmlChart>
    <telerik:RadHtmlChart ID="RadHtmlChart2" runat="server" Width="450px">
        <ChartTitle Text="Missed calls per workflow" />
        <PlotArea><Series><telerik:PieSeries DataFieldY="Val" NameField="Name" /></Series></PlotArea>
    </telerik:RadHtmlChart>
    <h3>Callers (green: answered, red: missed)</h3>
    <telerik:RadMap ID="RadMap1" runat="server" CssClass="RadGrid" />
</asp:Content>
