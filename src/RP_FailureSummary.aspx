<%@ Page Title="Failure summary" Language="C#" MasterPageFile="~/MasterPage.master" AutoEventWireup="true" CodeBehind="RP_FailureSummary.aspx.cs" Inherits="RP_FailureSummary" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <telerik:RadSkinManager ID="RadSkinManager1" runat="server" />
    <telerik:RadFormDecorator ID="RadFormDecorator1" runat="server" />
    <telerik:RadAjaxManager ID="RadAjaxManager1" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="LoadingPanel1" runat="server" />
    <h2><asp:Label ID="Label8" runat="server" Text="Failures of the last day, hour by hour" /></h2>
    <asp:Label ID="Label9" runat="server" Text="Failed peer-to-peer sessions (all media)" />
    <telerik:RadHtmlChart ID="RadHtmlChart1" runat="server" Width="600px"><ChartTitle Text="Failed sessions" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <asp:Label ID="Label11" runat="server" Text="Failed peer-to-peer instant messaging sessions" />
    <telerik:RadHtmlChart ID="RadHtmlChart2" runat="server" Width="600px"><ChartTitle Text="Failed IM sessions" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <asp:Label ID="Label12" runat="server" Text="Failed peer-to-peer audio sessions" />
    <telerik:RadHtmlChart ID="RadHtmlChart3" runat="server" Width="600px"><ChartTitle Text="Failed audio sessions" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <asp:Label ID="Label13" runat="server" Text="Failed peer-to-peer application sharing sessions" />
    <telerik:RadHtmlChart ID="RadHtmlChart4" runat="server" Width="600px"><ChartTitle Text="Failed application sharing sessions" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <asp:Label ID="Label16" runat="server" Text="Conferences with a failed session (all media)" />
    <telerik:RadHtmlChart ID="RadHtmlChart7" runat="server" Width="600px"><ChartTitle Text="Failed conferences" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <asp:Label ID="Label17" runat="server" Text="Conferences with a failed instant messaging session" />
    <telerik:RadHtmlChart ID="RadHtmlChart8" runat="server" Width="600px"><ChartTitle Text="Failed IM conferences" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <asp:Label ID="Label18" runat="server" Text="Conferences with a failed audio or video session" />
    <telerik:RadHtmlChart ID="RadHtmlChart9" runat="server" Width="600px"><ChartTitle Text="Failed A/V conferences" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
    <asp:Label ID="Label19" runat="server" Text="Conferences with a failed application sharing session" />
    <telerik:RadHtmlChart ID="RadHtmlChart10" runat="server" Width="600px"><ChartTitle Text="Failed application sharing conferences" />
        <PlotArea><Series><telerik:AreaSeries DataFieldY="Val" /></Series><XAxis DataLabelsField="Name" /></PlotArea></telerik:RadHtmlChart>
</asp:Content>
